/*
 * Tests for TDbEx against the shared database: single-statement SQL, transactions seen from a
 * second connection, stored procedures called by name, and the exception messages it raises. The
 * constructor resets the 药理作用 table to one row and recreates two procedures, so each test begins
 * with exactly one row, E1.
 */
using System;
using System.Configuration;
using System.Data;
using WebPlugIn;
using Xunit;

namespace WebPlugin.Tests
{
    public class DbExTests
    {
        private readonly TDbEx db = new TDbEx();

        public DbExTests()
        {
            Db.Clear("药理作用");
            Db.Insert("药理作用", "E1", "抗菌");
            Db.Run("DROP PROCEDURE IF EXISTS 加入作用");
            Db.Run("CREATE PROCEDURE 加入作用() INSERT INTO 药理作用 VALUES ('E2', '解热')");
            Db.Run("DROP PROCEDURE IF EXISTS 作用数");
            Db.Run("CREATE PROCEDURE 作用数() SELECT COUNT(*) FROM 药理作用");
            // The connection string carries an OLE DB Provider part in front of the MySqlConnector
            // settings, as the plug-in's own settings do, so it has to pass through the OleDb
            // layer.
            db.strConn = "Provider=MSDASQL;" + ConfigurationManager.AppSettings["WDAccess"];
            db.init();
        }

        [Fact]
        public void GetTableRunsTheSqlAsOneStatement()
        {
            // The CR LF and tab inside the statement must not stop it from running as one query.
            db.sql = "SELECT 作用名称\r\n\tFROM 药理作用";
            DataTable table = db.getTable();
            Assert.Equal("抗菌", table.Rows[0][0]);
        }

        [Fact]
        public void ATransactionBegunOnAFreshConnectionLastsWhenItEnds()
        {
            TDbEx other = new TDbEx();
            other.strConn = db.strConn;
            other.init();
            string count = "SELECT COUNT(*) FROM 药理作用 WHERE 作用代码 = 'E3'";

            db.beginTransaction();
            db.doSqlNonQuery("INSERT INTO 药理作用 VALUES ('E3', '镇痛')");
            // Inside the transaction this connection sees its own insert, and 作用数 counts 2 rows
            // (E1 plus E3). The separate connection, other, still counts 0 until endTransaction
            // commits.
            Assert.Equal("1", db.doSqlSingleResult(count));
            db.sql = "作用数";
            Assert.Equal(2L, Convert.ToInt64(db.doScalar()));
            Assert.Equal("0", other.doSqlSingleResult(count));
            db.endTransaction();
            Assert.Equal("1", other.doSqlSingleResult(count));

            db.beginTransaction();
            db.doSqlNonQuery("DELETE FROM 药理作用 WHERE 作用代码 = 'E3'");
            // Rolls back through the transaction field directly. other still counts 1 afterwards,
            // so the delete never took effect. The E3 row left behind is cleared by the next
            // constructor.
            db.transaction.Rollback();
            Assert.Equal("1", other.doSqlSingleResult(count));
        }

        [Fact]
        public void StoredProceduresRunByName()
        {
            db.doStoredProcedure("加入作用");
            db.sql = "作用数";
            Assert.Equal(2L, Convert.ToInt64(db.doScalar()));

            Exception e = Assert.Throws<Exception>(() => db.doStoredProcedure("没有此过程"));
            // Only the start of the message is fixed; what follows depends on the database's own
            // error.
            Assert.StartsWith("在TDb中执执行存储过程时发生错误\n存储过程为：没有此过程\n", e.Message);
        }

        [Fact]
        public void SingleResultsThatCannotBeReadThrow()
        {
            db.sql = "SELECT 作用名称 FROM 药理作用 WHERE 作用代码 = 'E9'";
            // A query that returns no row throws, and the message names the column and repeats the
            // SQL.
            Exception none = Assert.Throws<Exception>(() => db.doSqlSingleResult());
            Assert.Equal("无法从表中获取作用名称\nsql语句为：\nSELECT 作用名称 FROM 药理作用 WHERE 作用代码 = 'E9'", none.Message);

            Exception e = Assert.Throws<Exception>(() => db.doSqlSingleResult("SELECT 作用名称 FROM 没有此表"));
            // A failing query is wrapped: the message holds the SQL and then the inner error,
            // which began in getTable.
            Assert.StartsWith("在TDb中执行单返回值sql语句时发生错误\nsql语句为：\nSELECT 作用名称 FROM 没有此表\n错误消息：\n错误发生在 getTable", e.Message);
        }
    }
}
