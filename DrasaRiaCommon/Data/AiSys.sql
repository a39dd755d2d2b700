-- AI 系统默认特征库 (AiSysHelper)
CREATE TABLE feature_list (
    id TEXT NOT NULL PRIMARY KEY,
    features TEXT,
    norm NUMERIC,
    feature_id INTEGER,
    recog_count INTEGER,
    confirm_count INTEGER,
    name TEXT
);
