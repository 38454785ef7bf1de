-- 系统、短信、人事页面读到的列
ALTER TABLE Sending ADD App int NOT NULL DEFAULT 0;
