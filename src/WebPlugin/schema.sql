-- The tables that WebPlugin's SQL reads, for MariaDB. Load it into the database that the WDAccess
-- setting names: mysql webplugin < src/WebPlugin/schema.sql

-- Agents, their skill groups and areas (CWebPluginList.GetLocationID, CPurposeListCtrl.GetLocationID)
DROP TABLE IF EXISTS TBL_AGENTSKILLINFO;
CREATE TABLE TBL_AGENTSKILLINFO (AgentID VARCHAR(50), Skillid VARCHAR(50));
DROP TABLE IF EXISTS TBL_AGENTGROUPINFO;
CREATE TABLE TBL_AGENTGROUPINFO (AgentID VARCHAR(50), groupid VARCHAR(50));
DROP TABLE IF EXISTS TBL_AreaGroupSkill;
CREATE TABLE TBL_AreaGroupSkill (groupid VARCHAR(50), areacode VARCHAR(50));
DROP TABLE IF EXISTS v_export_domain;
CREATE TABLE v_export_domain (area_code VARCHAR(50), location_oid VARCHAR(50));

-- Web links (CWebPluginList.GetWebList)
DROP TABLE IF EXISTS ccoms_webplugin;
CREATE TABLE ccoms_webplugin (WEBDESC VARCHAR(100), URL VARCHAR(255), flag CHAR(1));

-- Questions (CPurposeListCtrl.GetQuestionSQL, GetQuestionLabel)
DROP TABLE IF EXISTS CCOMS_Question;
CREATE TABLE CCOMS_Question (oid VARCHAR(50), qcontent VARCHAR(255), qkeyid VARCHAR(50), actflag INT);
DROP TABLE IF EXISTS CCOMS_QuestionKey_Cfg;
CREATE TABLE CCOMS_QuestionKey_Cfg (oid VARCHAR(50), qkeyvalue VARCHAR(100));
DROP TABLE IF EXISTS CCOMS_Paper_Question;
CREATE TABLE CCOMS_Paper_Question (PaperID VARCHAR(50), qid VARCHAR(50));
DROP TABLE IF EXISTS CCOMS_Purpose_NavPaper;
CREATE TABLE CCOMS_Purpose_NavPaper (PurposeID VARCHAR(255), PaperID VARCHAR(50));
DROP TABLE IF EXISTS CCOMS_NAVPAPER;
CREATE TABLE CCOMS_NAVPAPER (OID VARCHAR(50), LOCATIONID VARCHAR(50), actflag INT);
DROP TABLE IF EXISTS CCOMS_QUESTIONLABEL;
CREATE TABLE CCOMS_QUESTIONLABEL (qoid VARCHAR(50), locationid VARCHAR(50), qlabel VARCHAR(255), actflag INT);

-- A pharmacy's drugs and their pharmacological effects, as PrescribeChecking.xml reads them
-- (ClassPlugIn.PrescribeChecking)
DROP TABLE IF EXISTS 药房库存;
CREATE TABLE 药房库存 (药房代码 VARCHAR(20), 药品代码 VARCHAR(50), 药品名称 VARCHAR(100), 作用代码 VARCHAR(50));
DROP TABLE IF EXISTS 药理作用;
CREATE TABLE 药理作用 (作用代码 VARCHAR(50), 作用名称 VARCHAR(100));
