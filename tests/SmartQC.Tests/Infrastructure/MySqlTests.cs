/*
 * Writes a location message row through Bll.LocationBll.InsertIntoM101 and reads it back with a
 * parameterized query through Dal.LocationDal. This shows that the two layers agree on the column
 * mapping of the location table. The table is created here if absent, and a random sample code
 * keeps the row apart from earlier runs.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using MySql.Data.MySqlClient;
using Xunit;

namespace SmartQC.Tests.Infrastructure
{
    /// <summary>The MySQL data layer against MariaDB (connection string MySqlConnStr).</summary>
    public class MySqlTests
    {
        [Fact]
        public void M101InsertedThroughBllIsReadThroughDal()
        {
            // IF NOT EXISTS lets the test run on a fresh database and again on one that already
            // has the table.
            MySql_Helper.ExecuteNonQuery(CommandType.Text, @"CREATE TABLE IF NOT EXISTS location (
                id INT AUTO_INCREMENT PRIMARY KEY, create_time DATETIME NOT NULL, update_time DATETIME NOT NULL,
                automation_id INT NOT NULL DEFAULT 0, sample_code VARCHAR(64), message_type VARCHAR(16), message_dt DATETIME NOT NULL,
                specimen_status INT NOT NULL DEFAULT 0, specimen_error INT NOT NULL DEFAULT 0, unit INT NOT NULL DEFAULT 0,
                model_name VARCHAR(64), rack_status INT NOT NULL DEFAULT 0, rack_id INT NOT NULL DEFAULT 0, shelf INT NOT NULL DEFAULT 0,
                position INT NOT NULL DEFAULT 0, model_id INT NOT NULL DEFAULT 0)");
            string sample = "QC" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var loc = new Model.Location { Automation_ID = 3, Sample_Code = sample, Message_Type = "101", Message_DT = new DateTime(2024, 1, 1, 12, 0, 0), Model_Name = "AU", Model_ID = 2 };

            Assert.Equal(1, new Bll.LocationBll().InsertIntoM101(loc));

            var read = new Dal.LocationDal().GetLocations("SELECT * FROM location WHERE sample_code=@s", new MySqlParameter("@s", sample)).Single();
            Assert.Equal(3, read.Automation_ID);
            Assert.Equal("101", read.Message_Type);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), read.Message_DT);
            Assert.Equal(2, read.Model_ID);
            // FromDbValue turns a database NULL into a C# null.
            Assert.Null(MySql_Helper.FromDbValue(DBNull.Value));
        }
    }
}
