/*
 * Exercises the client's local SQLite stores one table at a time: run tasks, results, outbox
 * samples and track messages. Each test writes a row through a store class and reads it back
 * through that class's list methods. It checks the field mapping between the API model and the
 * local model, and the state flags (is_run, isUpload, outbox status) that later calls flip. The
 * run-task and result tests clear their tables first. The outbox and track-message tests leave old
 * rows in place and pick out their own rows by a random sample number or message id.
 */
using System;
using System.Linq;
using Bll.LocalSQLite;
using Xunit;

namespace SmartQC.Tests.Infrastructure
{
    /// <summary>The client's own SQLite store (connection string localsqliteconnstr, schema LocalDb/schema.sql).</summary>
    public class LocalStoreTests
    {
        [Fact]
        public void RunTaskIsSavedListedAsPendingAndMarkedRun()
        {
            var store = new LocalRunTask();
            // Clearing first is what lets Single() below see only this task.
            store.ClearRuntask();
            var task = new Model.RunTask { ID = 4711, Instrument_Code = 101, Sample_Code = 201, Test_Program_Code = 1001, Lis_Code = "GLU", Run_Time = DateTime.Now, Create_Time = DateTime.Now };
            // Add reports one affected row.
            Assert.Equal(1, store.Add(task));

            // The pending list maps ID to runtaskID and the codes to lower-case fields, and a new
            // task starts with is_run false.
            var pending = store.ILocalListRunTask().Single();
            Assert.Equal(4711, pending.runtaskID);
            Assert.Equal(101, pending.instrument_code);
            Assert.Equal("GLU", pending.lis_code);
            Assert.False(pending.is_run);

            pending.is_run = true;
            pending.updateTime = DateTime.Now;
            Assert.True(store.Update(pending));
            // Once is_run is set and saved, the task drops out of the pending list but stays in
            // the full list with Is_Run true.
            Assert.Empty(store.ILocalListRunTask());
            Assert.True(store.IListRunTask().Single().Is_Run);
        }

        [Fact]
        public void ResultIsSavedAndReadBack()
        {
            var store = new LocalResult();
            store.ClearResult();
            var result = new Model.APIResult
            {
                sample_no = 201, test_name_code = 7, result = "5.6", complete_date_time = "2024-01-01 12:00:00", instrument_code = 101,
                units = "mmol/L", status = "I", reagent_lot = "LOT01", result_sd = 0.5, is_reject = true, rule_status = 2
            };
            Assert.Equal(1, store.Add(result));

            var saved = store.IListResult(101).Single();
            Assert.Equal("5.6", saved.result);
            // The string timestamp comes back as a DateTime, and a new row starts not uploaded, so
            // it is also the one row of the not-uploaded list.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), saved.complete_date_time);
            Assert.Equal(0.5, saved.result_sd);
            Assert.True(saved.is_reject);
            Assert.False(saved.isUpload);
            Assert.Single(store.localNotUploadResults());
        }

        [Fact]
        public void OutBoxAddsOnceAndThenUpdates()
        {
            TestEnv.InOtherDayThanUtc(() =>
            {
                var box = new LocalSamplesOutBox();
                // The outbox is not cleared, so a fresh random sample number keeps rows from
                // earlier runs from matching.
                string sample = "QC" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.False(box.IsExist(101, sample));

                // The first call inserts a row that counts as not yet out of the box; calling
                // again with true updates that same row instead of adding a second, which Single
                // checks below.
                Assert.True(box.AddIfNotExists(101, sample));
                Assert.True(box.HasSampleNotOutBox(101, sample));
                Assert.True(box.AddIfNotExists(101, sample, true));

                Assert.Single(box.GetModelList(), m => m.sampleNo == sample);
                Assert.False(box.HasSampleNotOutBox(101, sample));

                // the same sample number on another instrument is that instrument's own row
                Assert.True(box.AddIfNotExists(102, sample));
                Assert.True(box.AddIfNotExists(102, sample, true));
                Assert.False(box.HasSampleNotOutBox(102, sample));
            });
        }

        [Fact]
        public void TrackMessageIsListedAndUpdatedOnTheDayItIsAdded()
        {
            TestEnv.InOtherDayThanUtc(() =>
            {
                var store = new LocalTrackMessage();
                // The table is not cleared, so the random id picks out this test's row.
                int msgId = new Random().Next(1000000);
                store.Add(new Model.APIModel.LocalTrackMessage { msgId = msgId, automationCode = 3, trackmessage = "M|1|103", addTime = DateTime.Now, updateTime = DateTime.Now });
                var row = store.GetModelList().Single(m => m.msgId == msgId);
                row.isUpload = true;
                Assert.True(store.Update(row));
                // Reading the row back by ID shows the update was stored.
                Assert.True(store.GetModel(row.ID).isUpload);
            });
        }
    }
}
