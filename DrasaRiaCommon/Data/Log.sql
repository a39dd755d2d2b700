-- 日志库 (LogHelper)
-- 操作日志; 01..12 为按月分表 (LogOperate 写入当月的表)
CREATE TABLE pos_biz_operate_log (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT);
CREATE TABLE pos_biz_operate_log01 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log02 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log03 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log04 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log05 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log06 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log07 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log08 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log09 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log10 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log11 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_biz_operate_log12 (id TEXT NOT NULL PRIMARY KEY, operateBy TEXT, operateTime TEXT, operateType TEXT, logType TEXT, isUpload INTEGER, storeId TEXT, optContent TEXT, handoverId TEXT, Define1 TEXT, Define8 TEXT);
CREATE TABLE pos_print_log (
    id TEXT NOT NULL PRIMARY KEY,
    storeId TEXT,
    salesId TEXT,
    salesTime TEXT,
    salesDate TEXT,
    printItemName TEXT,
    printTitle TEXT,
    printTemplate TEXT,
    printSalesContent TEXT,
    operateBy TEXT,
    posId TEXT,
    salesNo TEXT,
    printSetting TEXT
);
CREATE TABLE POS_Log (LogDate TEXT NOT NULL PRIMARY KEY);
CREATE TABLE pos_ycDoc_log (
    id TEXT,
    storeId TEXT,
    posId TEXT,
    docType TEXT,
    docId TEXT,
    docNo TEXT,
    ycContent TEXT,
    ycStatus TEXT,
    remark TEXT,
    createTime TEXT,
    createDate TEXT,
    createByName TEXT
);
CREATE TABLE POS_BusinessOrder (
    Id TEXT NOT NULL PRIMARY KEY,
    OrderId TEXT,
    OrderNo TEXT,
    OnlinePay TEXT,
    PayChannel TEXT,
    PayReturnNo TEXT,
    PayCode TEXT,
    PayName TEXT,
    OrderAmt NUMERIC,
    BusinessType TEXT,
    BusinessContent TEXT,
    PayInfo TEXT,
    BusinessStatus INTEGER,
    OrderStatus INTEGER,
    CreatedBy TEXT,
    CreatedTime TEXT
);
