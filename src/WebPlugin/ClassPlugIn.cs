/*
 * Checks a prescription against a pharmacy database. PrescribeChecking reads connection, query and
 * column settings from an XML file under the application's base directory, then collects drug
 * names and codes from the prescription node. It runs one parameterised OLE DB query for all the
 * codes, then for each returned row runs a follow-up query per Detail entry, and writes the
 * findings into UserInformation. The drug store code is cut out of the configured query text and
 * returned through UserDrugStore. The status code tells configuration errors (4), connection
 * failures (2) and query failures (1) apart from success (0). The other checking and order methods
 * return fixed results without reading their inputs.
 */
using System;
using System.Collections;
using System.Xml;

using System.Data;
using System.Data.OleDb;


namespace WebPlugIn
{
	/// <summary>
	/// Has no fields: every method works only on its arguments and locals, so one instance can
	/// serve any number of calls.
	/// </summary>
	public class ClassPlugIn
	{
		//前台药房配伍禁忌，科室药房药理作用加载插件，在处方签保存的时候进行调用
		public ClassPlugIn()
		{
		}

		//配伍禁忌
		//要求返回状态：PrescribeChecking 为“0”表示配置正确；“1”表示查询错误；“2”表示配伍禁忌
		//QueryDescription：查询配伍禁忌的描述配置文件地址。
		//KeyPrescribe：从系统数据文件的<PRESCRIBE>获得的节点名；
		//UserInformation：<PrescribeChecking>返回配伍禁忌提示信息在该字段返回。
		//UserDrugStore：<PrescribeChecking>返回药房代码在该字段返回。
		//要求返回状态：PrescribeChecking 为“0”表示配置正确；“1”表示查询错误；“2”表示配伍禁忌
		public int RecipeChecking(string QueryDescription,XmlNode KeyPrescribe, ref string UserInformation,ref string UserDrugStore)
		{
			// Reports status 0 and sets UserInformation to the method's own name; the query file,
			// the node and UserDrugStore are not read or changed.
			UserInformation = "RecipeChecking";
			return 0;
		}


		//配伍禁忌2
		//要求返回状态：PrescribeChecking 为“0”表示配置正确；“1”表示查询错误；“2”表示配伍禁忌
		//QueryDescription：查询配伍禁忌的描述配置文件地址。
		//KeyPrescribe：从系统数据文件的<PRESCRIBE>获得的节点名；
		//UserInformation：<PrescribeChecking>返回配伍禁忌提示信息在该字段返回。
		//UserDrugStore：<PrescribeChecking>返回药房代码在该字段返回。
		//要求返回状态：PrescribeChecking 为“0”表示配置正确；“1”表示查询错误；“2”表示配伍禁忌
		public int ChineseRecipeChecking(string QueryDescription,XmlNode KeyChineseRecipe, ref string UserInformation,ref string UserDrugStore)
		{
			// Returns the same fixed result as RecipeChecking, with this method's name as the
			// message.
			UserInformation = "ChineseRecipeChecking";
			return 0;
		}

		//配伍禁忌
		//返回状态：“0”表示正常；“1”表示查询错误；“2”表示数据库连接错误；“3”表示查询执行错误；“4”表示读取配置错误
		//QueryDescription：查询配伍禁忌的描述配置文件地址。
		//KeyPrescribe：从系统数据文件的<PRESCRIBE>获得的节点名；
		//UserInformation：<PrescribeChecking>返回配伍禁忌提示信息在该字段返回。
		//UserDrugStore：<PrescribeChecking>返回药房代码在该字段返回。
		public int PrescribeChecking(string QueryDescription,XmlNode KeyPrescribe, ref string UserInformation,ref string UserDrugStore)
		{
			// Starts empty because later steps append to it; whether it is still empty after the
			// code loop decides if the result rows are listed at the end.
			UserInformation = "";
			XmlDocument doc = new XmlDocument();
			XmlNode nodeDetail;
			string strConn = "";
			string strSql = "";
			string strSqlName = "";
			string strServerType = "";
			string strKeyword = "";
			string strDrugStore = "";
			string strDelKeyword = "";
			string mstrSqlName="";
			string mstrSqlDelete = "";

			// Status returned when no drug code could be collected; it equals the success status,
			// so a caller can tell this case apart only by the message.
			const int ADDKEYWORDISEMPTY = 0;
			int nRectPage = 0;
			string strSqlLable ="" ;
			ArrayList codeParameters = new ArrayList();

			try{
				// Any exception from here to the end of the code loop ends the call with status 4,
				// for example a missing file, a missing config element (SelectSingleNode then
				// returns null) or a missing Executor attribute.
				doc.Load(System.AppDomain.CurrentDomain.BaseDirectory+"\\"+QueryDescription);
				//获得连接状态字符串
				strConn = doc.DocumentElement.SelectSingleNode("strConn").InnerText;
				//获得查询语句字符串
				strSql = doc.DocumentElement.SelectSingleNode("Sql").InnerText;
				//获得查询语句名称
				strSqlName = doc.DocumentElement.SelectSingleNode("Name").InnerText;
				//获得数据库类型字符串
				strServerType = doc.DocumentElement.SelectSingleNode("ServerType").InnerText;
				//获得关键词
				strKeyword = doc.DocumentElement.SelectSingleNode("Keyword").InnerText;
				//获得详细信息数据节点
				nodeDetail = doc.DocumentElement.SelectSingleNode("Detail");
				strKeyword = doc.DocumentElement.SelectSingleNode("Keyword").InnerText;
				//获得药房标志
				strDrugStore = doc.DocumentElement.SelectSingleNode("DrugStoreKeyword").InnerText;
				// Takes the query from its first upper-case FROM to the end; if FROM is absent,
				// IndexOf gives -1, Substring throws and status 4 is returned.
				UserDrugStore = strSql.Substring(strSql.IndexOf("FROM"),(strSql.Length - strSql.IndexOf("FROM")));
				nRectPage = UserDrugStore.IndexOf(strDrugStore);
				// Example: for the tail "FROM t WHERE STORE = '12' AND x=1" with keyword STORE,
				// the cut starts at STORE; the keyword, '=' and quotes are then removed
				// everywhere, leaving "12 AND x1", and the digit scan keeps "12". If the keyword
				// is not found, UserDrugStore keeps the whole FROM tail.
				if(nRectPage > 0 )
				{
					UserDrugStore = UserDrugStore.Substring(nRectPage,(UserDrugStore.Length - nRectPage));
					UserDrugStore = UserDrugStore.Replace(strDrugStore,"").Trim();
					UserDrugStore = UserDrugStore.Replace("=","").Trim();
					UserDrugStore = UserDrugStore.Replace("'","").Trim();
					UserDrugStore = UserDrugStore.Replace("\"","").Trim();
					nRectPage = UserDrugStore.Length;
					// Keeps only the leading digits; nRectPage starts at the full length so an
					// all-digit value is kept whole, and a non-digit first character leaves an
					// empty code.
					for(int l=0;l<UserDrugStore.Length ; l++)
					{
						if(UserDrugStore[l] >'9' || UserDrugStore[l] <'0')
						{
							nRectPage = l ;
							break;
						}
					}
					UserDrugStore = UserDrugStore.Substring(0,nRectPage);
				}
				strDelKeyword = "";
				mstrSqlName = "";
				strSqlLable = "";
				// Names and codes of every considered drug are joined with ';' in mstrSqlName and
				// strSqlLable, empty codes included, so their positions match; each non-empty code
				// adds one '?' test to strDelKeyword and one value to codeParameters, in the same
				// order.
				for(int k = 0;k<KeyPrescribe.ChildNodes.Count;k++)//循环子节点，依次为每个名称查询配伍禁忌信息
				{
					// SIGNATURE children are skipped before the attribute check, so they need no
					// Executor attribute.
					if(KeyPrescribe.ChildNodes[k].Name =="SIGNATURE")
					{
						continue;
					}
					// Only children whose Executor attribute is empty are checked; every other
					// child must carry the attribute, or GetNamedItem yields null and the call
					// ends with status 4.
					if(KeyPrescribe.ChildNodes[k].Attributes.GetNamedItem("Executor").Value != "")
					{
						continue;
					}
					// A NAMED child is one drug with Name and Code children; an ITEM child holds
					// several such drugs, which are handled the same way below.
					if(KeyPrescribe.ChildNodes[k].Name =="NAMED")
					{
						if(mstrSqlName =="")
						{
							mstrSqlName += KeyPrescribe.ChildNodes[k].SelectSingleNode("Name").InnerText.Trim();
							strSqlLable += KeyPrescribe.ChildNodes[k].SelectSingleNode("Code").InnerText.Trim();
						}
						else
						{
							mstrSqlName = mstrSqlName+";"+KeyPrescribe.ChildNodes[k].SelectSingleNode("Name").InnerText.Trim();
							strSqlLable = strSqlLable+";"+KeyPrescribe.ChildNodes[k].SelectSingleNode("Code").InnerText.Trim();
						}

						// A drug without a code is reported in UserInformation and left out of the
						// query.
						if(KeyPrescribe.ChildNodes[k].SelectSingleNode("Code").InnerText.Trim() == "")
							UserInformation = UserInformation + KeyPrescribe.ChildNodes[k].SelectSingleNode("Name").InnerText.Trim() + " - 代码丢失。" +"\r\n";
						else
						{
							// Example: codes A and B with keyword K give "K=? OR K=?" and the
							// parameters [A, B].
							if(strDelKeyword =="")
								strDelKeyword = strDelKeyword + strKeyword + "=?";
							else
								strDelKeyword = strDelKeyword +" OR " + strKeyword + "=?";
							codeParameters.Add(KeyPrescribe.ChildNodes[k].SelectSingleNode("Code").InnerText.Trim());
						}
					}
						//如果节点名为“项目名”，依次处理子节点。
					else if(KeyPrescribe.ChildNodes[k].Name =="ITEM")
					{
						//循环子节点，依次为每个名称查询配伍禁忌信息
						for(int j = 0;j<KeyPrescribe.ChildNodes[k].ChildNodes.Count;j++)
						{
							if(mstrSqlName =="")
							{
								mstrSqlName += KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Name").InnerText.Trim();
								strSqlLable += KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Code").InnerText.Trim();
							}
							else
							{
								mstrSqlName = mstrSqlName+";"+KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Name").InnerText.Trim();
								strSqlLable = strSqlLable+";"+KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Code").InnerText.Trim();
							}

							if(KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Code").InnerText.Trim() == "")
								UserInformation = UserInformation + KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Name").InnerText.Trim() + " - 代码丢失。" +"\r\n";
							else
							{
								if(strDelKeyword =="")
									strDelKeyword = strDelKeyword + strKeyword + "=?";
								else
									strDelKeyword = strDelKeyword +" OR " + strKeyword + "=?";
								codeParameters.Add(KeyPrescribe.ChildNodes[k].ChildNodes[j].SelectSingleNode("Code").InnerText.Trim());
							}
						}
					}
				}

				// With no usable code nothing is queried, and status 0 is returned with the
				// missing-code message.
				if(strDelKeyword.Trim() =="")
				{
					UserInformation = UserInformation + "外部编码丢失，无法进行查询。";
					return ADDKEYWORDISEMPTY;
				}

				
				// Every "?0" in the configured query becomes the bracketed OR list, e.g. "(K=? OR
				// K=?)"; OLE DB binds '?' markers by position, so the parameters added below must
				// keep the collection order.
				strSql = strSql.Replace("?0","("+strDelKeyword+")");
			}
			catch
			{
				return 4;
			}

			try
			{	
				//开始查询配型禁忌
				try	
				{
					// For server type sybase (in any letter case) no query runs, and the method
					// ends with status 0 and only the messages gathered so far.
					switch(strServerType.ToLower())
					{
						case "sybase" :
							break;
						default :
						{
							using (OleDbConnection conn = new OleDbConnection(strConn))
							{
								using (OleDbCommand cmd = new OleDbCommand(strSql,conn))
								{
									for(int p=0;p<codeParameters.Count;p++)
										cmd.Parameters.Add(new OleDbParameter("@code"+p,codeParameters[p]));

									using (OleDbDataAdapter ada = new OleDbDataAdapter())
									{
										ada.SelectCommand = cmd;
										DataSet LoadedDataSet = new DataSet();

										// A failed open returns 2; any later exception in this
										// block, including a failed fill or follow-up query, is
										// caught below and returns 1.
										try	
										{
											conn.Open();
										}
										catch
										{
											return 2; //数据库连接错误
										}

										// The result table is named after the configured Name
										// value.
										ada.Fill(LoadedDataSet,strSqlName);

										// If the fill produced no table, all requested drug names
										// are reported as absent from the pharmacy and status 0 is
										// returned.
										if(LoadedDataSet.Tables.Count ==0)
										{
										
											UserInformation = UserInformation + "指定药房没有此药品: "+mstrSqlName+"。"+"\r\n" ;
											conn.Close();
											return 0;
										}

										//如果药品没有找到，提示用户没有找到该药品
										//先找出该HIS药品是否有物理代码
										String[] OutsideDrugCode = strSqlLable.Split(';');
										// Clears each requested code that equals some value in the
										// 药品代码 column; codes left non-empty were not returned by
										// the query.
										for(int k=0;k<OutsideDrugCode.Length;k++)
										{
											for(int m =0;m<LoadedDataSet.Tables[0].Rows.Count;m++)
											{
												if(LoadedDataSet.Tables[0].Rows[m]["药品代码"].ToString() == OutsideDrugCode[k])
													OutsideDrugCode[k] ="";
											}
										}

										mstrSqlDelete ="";
										for(int l=0;l<OutsideDrugCode.Length;l++)
										{
											if(OutsideDrugCode[l].Trim() =="")
												continue;

											if(l==0)
												mstrSqlDelete = mstrSqlDelete +OutsideDrugCode[l];
											else
												mstrSqlDelete = mstrSqlDelete +"; "+OutsideDrugCode[l];
										}

										// Codes left in the list were not returned by the pharmacy.
										if(mstrSqlDelete !="")
											UserInformation = UserInformation + "指定药房没有此药品: "+mstrSqlName+"\r\n" ;

										// Makes an all-string copy of the result, with column
										// names taken from the captions, so cells can later be
										// overwritten with joined text from the detail queries.
										DataTable Table = new DataTable("StringTable");

										for(int m=0;m<LoadedDataSet.Tables[0].Columns.Count ;m++)
										{
											Table.Columns.Add(LoadedDataSet.Tables[0].Columns[m].Caption,Type.GetType("System.String"));
										}

										//复制数据集
										for(int n =0;n <LoadedDataSet.Tables[0].Rows.Count ;n++)
										{
											string[]B = new string [LoadedDataSet.Tables[0].Columns.Count];
											for(int h=0;h<LoadedDataSet.Tables[0].Columns.Count ;h++)
												B[h] = LoadedDataSet.Tables[0].Rows[n][h].ToString();
											Table.Rows.Add(B);
										}

										//循环子节点，依次为每个名称查询配伍禁忌信息
										for(int m = 0;m<nodeDetail.ChildNodes.Count;m++)
										{
											// LocalName holds a query template in which each '?'
											// stands for a cell value; templates that are empty,
											// lack '?' or start with it are skipped, and runs of
											// "??" are collapsed to one '?'.
											strSqlName = nodeDetail.ChildNodes[m].Attributes.GetNamedItem("LocalName").Value.Trim();
											if(strSqlName =="" || strSqlName.IndexOf("?")<=0 )
												continue;
											while(true)
											{
												if(strSqlName.IndexOf("??") <0) 
													break;
												strSqlName = strSqlName.Replace("??","?");
											}

											// Type names the column of the copied table whose
											// value fills the template and whose cell receives the
											// detail result.
											strSqlLable = nodeDetail.ChildNodes[m].Attributes.GetNamedItem("Type").Value.Trim();
											for(int n =0;n <Table.Rows.Count ;n++)
											{
												mstrSqlDelete = Table.Rows[n][strSqlLable].ToString();
												// The cell value is inlined as text with single
												// quotes doubled, not bound as a parameter; e.g.
												// O'Neil becomes O''Neil at every '?' position.
												mstrSqlName = strSqlName.Replace("?",mstrSqlDelete.Replace("'","''"));

												OleDbDataAdapter ada0 = new OleDbDataAdapter();
												DataSet LoadedDataSet0 = new DataSet();
												// Runs on the connection opened above, which is
												// still open here.
												ada0.SelectCommand = new OleDbCommand(mstrSqlName,conn);
												ada0.Fill(LoadedDataSet0,strSqlLable);

												mstrSqlDelete = "";
												if(LoadedDataSet0.Tables.Count >0 && LoadedDataSet0.Tables[0].Rows.Count >0)
												{
													// Joins the first column of all returned rows with
													// "; " and adds a line break after the values at
													// indexes 5, 10, 15 and so on; e.g. seven values
													// give v0 through v5, a break, then "; v6".
													for(int m0 =0;m0<LoadedDataSet0.Tables[0].Rows.Count ;m0++)
													{
														if(m0 ==0)
															mstrSqlDelete = mstrSqlDelete + LoadedDataSet0.Tables[0].Rows[m0][0];
														else if(m0 % 5 ==0 )
															mstrSqlDelete = mstrSqlDelete + "; " + LoadedDataSet0.Tables[0].Rows[m0][0] +"\r\n";
														else
															mstrSqlDelete = mstrSqlDelete + "; " + LoadedDataSet0.Tables[0].Rows[m0][0] ;
													}

													Table.Rows[n][strSqlLable] = mstrSqlDelete;
												}
												else
													Table.Rows[n][strSqlLable] = "";

											}
										}

										//把包含禁忌的查询结果加载到字符串中：
										if(UserInformation !="")
										{
											for(int n =0;n <Table.Rows.Count ;n++)
											{
												for(int h=0;h<Table.Columns.Count ;h++)
												{
													// Each row is written as one "column: value" line
													// per column, followed by a dashed separator.
													UserInformation +=Table.Columns[h].ColumnName +": "+Table.Rows[n][h].ToString()+"\r\n" ;
												}
												UserInformation = UserInformation+"----------------------------------------\r\n";
											}
										}

										conn.Close();
									}
								}
							}
						}
							break;
					}
				}
				catch
				{
					return 1;
				}

			}
			catch
			{
				return 3;
			}
			// Reached after a completed query or after the sybase branch.
			return 0;
		}


		/// <summary>
		/// 查询组套全信息
		/// </summary>
		/// <param name="OutsideHISIDs">HIS系统传过来的HISIDs，指明本次请求的组套，</param>
		/// <param name="OutsideUHID">HIS系统传过来的UHID，指定在何时、何人、使用本组套。</param>
		/// <param name="OutsideValidate">HIS系统传过来的UHID密文，用于服务器校验UHID的合法性，防止HIS系统欺诈。</param>
		/// <param name="nodeOutsideGlobal">HIS系统传过来的全局变量XML.</param>
		/// <param name="nodeOutsideBody">HIS系统传过来的项目XML.</param>
		/// <param name="OutsideHTML">HIS系统传过来的本组套对应的HTML字符串.</param>
		/// <returns>返回True表示成功，返回False表示失败。</returns>
		public bool QueryOrder(string OutsideHISIDs,string OutsideUHID,string OutsideValidate,XmlNode nodeOutsideGlobal, XmlNode nodeOutsideBody,string OutsideHTML)
		{
			return true;
		}

		/// <summary>
		/// 确认临时医嘱
		/// </summary>
		/// <param name="OutsideHISIDs">HIS系统传过来的HISIDs，指明本次请求的组套，</param>
		/// <param name="OutsideUHID">HIS系统传过来的UHID，指定在何时、何人、使用本组套。</param>
		/// <param name="OutsideValidate">HIS系统传过来的UHID密文，用于服务器校验UHID的合法性，防止HIS系统欺诈。</param>
		/// <param name="nodeOutsideGlobal">HIS系统传过来的全局变量XML.</param>
		/// <param name="nodeOutsideBody">HIS系统传过来的项目XML.</param>
		/// <param name="OutsideHTML">HIS系统传过来的本组套对应的HTML字符串.</param>
		/// <returns>返回真说明执行成功，返回假说明执行失败。</returns>
		public bool AffirmOrder(string OutsideHISIDs,string OutsideUHID,string OutsideValidate,XmlNode nodeOutsideGlobal, XmlNode nodeOutsideBody,string OutsideHTML)
		{
			return true;
		}
	}
}
