-- AI 特征库 (AiHelper)
CREATE TABLE feature_list (
    id TEXT NOT NULL PRIMARY KEY,
    features TEXT,
    norm NUMERIC,
    feature_id INTEGER,
    recog_count INTEGER,
    confirm_count INTEGER
);
