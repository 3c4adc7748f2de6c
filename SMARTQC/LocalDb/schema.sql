-- SmartQC local store (connection string "localsqliteconnstr").
-- Common.SQLiteHelper runs this file once per connection string per process; every statement is idempotent.
-- Column types matter to how System.Data.SQLite reads values back: BOOLEAN -> "True"/"False", INTEGER -> "0"/"1".
CREATE TABLE IF NOT EXISTS runtask (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    runtaskID INT NOT NULL,
    instrument_code INT,
    sample_code INT,
    test_program_code INT,
    lis_code TEXT,
    run_time DATETIME,
    is_run INTEGER,
    addTime DATETIME,
    updateTime DATETIME
);
CREATE TABLE IF NOT EXISTS result (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    sample_no INT,
    test_name_code INT,
    result TEXT,
    complete_date_time TEXT,
    instrument_code INT,
    run_id INT,
    range_code INT,
    x_count INT,
    units TEXT,
    flag TEXT,
    status TEXT,
    reagent_lot TEXT,
    reagent_serial TEXT,
    receive_time TEXT,
    result_sd REAL,
    is_reject BOOLEAN,
    comment TEXT,
    rule_status INT,
    reagent_factory_id INT,
    si_result REAL,
    addTime DATETIME,
    updateTime DATETIME,
    isUpload BOOLEAN
);
CREATE TABLE IF NOT EXISTS "order" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ordercontent TEXT,
    addTime DATETIME,
    updateTime DATETIME,
    isUpload BOOLEAN
);
CREATE TABLE IF NOT EXISTS trackmessage (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    msgId INT,
    automationCode INT,
    trackmessage TEXT,
    addTime DATETIME,
    updateTime DATETIME,
    isUpload INTEGER
);
CREATE TABLE IF NOT EXISTS sampleOutBox (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    instrumentCode INT,
    sampleNo TEXT,
    addTime DATETIME,
    updateTime DATETIME,
    isOutBox INTEGER
);
