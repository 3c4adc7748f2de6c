/*
 * Exercises the Bll API client classes against the local ApiServer that ApiEnv starts from its
 * seed file, calling them in the same order as start-up. The customer found by code gives an id,
 * and that id with an automation code gives an automation. Its automation_code then keys the type,
 * configuration, instruments and instrument model lookups. ApiEnv.Headers go with every call, and
 * the server's request log checks both the header values sent and that repeated lookups make no
 * new request. Other tests change test programs and QC samples, read rules and results, and post a
 * run task, checking each change by reading it back.
 */
using System;
using System.Linq;
using Bll;
using Bll.APIInfoToClient;
using Xunit;

namespace SmartQC.Tests.Api
{
    /// <summary>The Bll API client against the API stand-in, as the program calls it (headers key_data/automationcode).</summary>
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new ApiTests instance for each test and disposes it afterwards, so every
        /// test gets a freshly started server loaded from the seed file and an emptied file cache.
        /// </summary>
        private readonly ApiEnv env = new ApiEnv();
        public void Dispose() { env.Dispose(); }

        [Fact]
        public void StartUpLookupsReturnTheSeededModelsAndAreCached()
        {
            var customer = new Customer().APIGetCustomer("C001", ApiEnv.Headers);
            Assert.Equal(1, customer.id);
            var automation = new AutomationBll().APIGetAutomation(customer.id, "A01", ApiEnv.Headers);
            Assert.Equal("3", automation.automation_code);
            Assert.Equal("DxA 5000", new AutomationTypeBll().APIGetAutomationType(automation.automation_type_id, ApiEnv.Headers).automation_type_name);
            Assert.Equal(".ok", new ConfigurationBll().APIGetConfiguration(automation.automation_code, ApiEnv.Headers).Okfile_ExtendName);
            // automation_code is text ("3") but the instrument lookup takes an int, so it is
            // parsed here; a non-numeric code would throw FormatException.
            var instruments = new InstrumentBll().APIGetInstruments(int.Parse(automation.automation_code), ApiEnv.Headers);
            Assert.Equal(new[] { "101", "102" }, instruments.Select(i => i.instrument_code).ToArray());
            Assert.Equal("DxI 800", new InstrumentBll().APIGetInstrumentModel(instruments[1].instrument_model_code, ApiEnv.Headers).Instrument_Model_Name);

            // Server.Requests logs each call with its endpoint and headers; the first customer/get
            // entry shows both values from ApiEnv.Headers reaching the server unchanged.
            var request = env.Server.Requests.First(r => r.Endpoint == "customer/get");
            Assert.Equal("token", request.Headers["key_data"]);
            Assert.Equal("3", request.Headers["automationcode"]);

            // The repeat customer and instrument lookups below must be answered from the client's
            // file cache, so the request count must not change; passing 3 repeats the lookup made
            // above with the parsed automation_code.
            int before = env.Server.Requests.Count;
            Assert.Equal(1, new Customer().APIGetCustomer("C001", ApiEnv.Headers).id);
            Assert.Equal(2, new InstrumentBll().APIGetInstruments(3, ApiEnv.Headers).Count);
            Assert.Equal(before, env.Server.Requests.Count);
        }

        [Fact]
        public void UnknownCustomerCodeGivesNull()
        {
            // A code absent from the seed data comes back as null rather than as an exception, so
            // callers must check the result.
            Assert.Null(new Customer().APIGetCustomer("NOPE", ApiEnv.Headers));
        }

        [Fact]
        public void TestProgramsAreListedAndTheirStatusUpdated()
        {
            var programs = new TestProgramBll().APIGetListTestProgram(101, "1", ApiEnv.Headers);
            var glu = programs.Single(p => p.test_program_code == "1001");
            Assert.Equal("GLU", glu.Lis_Code);
            Assert.Equal("1001", glu.test_program_code);
            Assert.Equal(5.5, glu.Target);

            // The reply carries code 200, and a fresh list read shows status "O" and auto-rerun
            // stored for program 1001.
            var reply = new TestProgramBll().UpdateTestProgramStatus("O", true, "1001", "201", ApiEnv.Headers);
            Assert.Equal(200, reply.code);
            glu = new TestProgramBll().APIGetListTestProgram(101, "1", ApiEnv.Headers).Single(p => p.test_program_code == "1001");
            Assert.Equal("O", glu.Result_Status);
            Assert.True(glu.Auto_Rerun);
        }

        [Fact]
        public void QcSamplesAreListedAndTheirRunCountPosted()
        {
            var sample = new QcSampleBll().APIGetQCSamples("101", ApiEnv.Headers).Single(s => s.qc_sample_code == "201");
            Assert.Equal("900201", sample.qc_sample_no);

            // The sample read above is changed and posted back whole; reading the list again shows
            // both run_count and retrive_status were stored.
            sample.run_count = 2;
            sample.retrive_status = true;
            new QcSampleBll().UpdateQCSampleRunCount(sample, ApiEnv.Headers);
            sample = new QcSampleBll().APIGetQCSamples("101", ApiEnv.Headers).Single(s => s.qc_sample_code == "201");
            Assert.Equal(2, sample.run_count);
            Assert.True(sample.retrive_status);
        }

        [Fact]
        public void LevelTestItemRuleAndResultsAreRead()
        {
            Assert.Equal("31", new QcLevelTestItemBll().APIGetQCLevelTestItem(1, ApiEnv.Headers).test_name_id);

            var rule = new WestgardBll().APIGetWestgard("1001", ApiEnv.Headers);
            Assert.True(rule.R2);
            Assert.False(rule.R1);
            Assert.True(rule.Auto_Rerun);

            // The date argument is DateTime.Now formatted in the current culture; every returned
            // result has sample_no 201 and the last one is "5.41", so the order the server returns
            // matters.
            var results = new QcResultBll().APIGetResultModelList("101", "201", "31", DateTime.Now.ToString(), ApiEnv.Headers);
            Assert.NotEmpty(results);
            Assert.All(results, r => Assert.Equal(201, r.sample_no));
            Assert.Equal("5.41", results.Last().result);
        }

        [Fact]
        public void RunTaskIsPosted()
        {
            var reply = new RunTaskBll().APIPostRunTask("101", "201", "1001", "GLU", "2024-06-01 08:00:00", ApiEnv.Headers);
            Assert.Equal(200, reply.code);
            // Single both picks the stored task and checks that exactly one was posted; the server
            // holds instrument_code and sample_code as numbers although the client passed strings,
            // hence the int casts.
            var task = env.Server.Collection("runTasks").Single();
            Assert.Equal(101, (int)task["instrument_code"]);
            Assert.Equal(201, (int)task["sample_code"]);
            Assert.Equal("GLU", (string)task["lis_code"]);
        }
    }
}
