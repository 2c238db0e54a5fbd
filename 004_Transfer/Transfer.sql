-- Transfer's tables and views, in the plainest form that SQLite loads (sqlite3 Transfer.db < Transfer.sql).
CREATE TABLE ReceiveConfig (
    ResourceID NVARCHAR(50) NOT NULL PRIMARY KEY,
    Uri NVARCHAR(200),
    HandlerType NVARCHAR(200),
    VersionType NVARCHAR(200),
    MessageEncoding NVARCHAR(20),
    MachineName NVARCHAR(200),
    NodeType INT,
    Level INT,
    ThreadCheckTimeSpan INT,
    ThreadSleepTimeSpan INT,
    LastTimeQuery DATETIME,
    Valid BIT,
    Summary NVARCHAR(500)
);

CREATE TABLE SendConfig (
    ResourceID NVARCHAR(50) NOT NULL PRIMARY KEY,
    Uri NVARCHAR(200),
    HandlerType NVARCHAR(200),
    VersionType NVARCHAR(200),
    MessageEncoding NVARCHAR(20),
    Valid BIT,
    Summary NVARCHAR(500)
);

CREATE TABLE TransferMap (
    ResourceID NVARCHAR(50) NOT NULL PRIMARY KEY,
    ReceiveConfigID NVARCHAR(50),
    SendConfigID NVARCHAR(50),
    Sender NVARCHAR(50),
    Receiver NVARCHAR(50),
    ApplicationID NVARCHAR(50),
    Valid BIT,
    Summary NVARCHAR(500)
);

CREATE TABLE Log (
    ResourceID NVARCHAR(50) NOT NULL PRIMARY KEY,
    ReceiveConfigID NVARCHAR(50),
    LogTime DATETIME,
    MessageVersion NVARCHAR(50),
    MessageHead NTEXT,
    TransferState INT,
    Summary NTEXT
);

CREATE TABLE MessageLog (
    ResourceID NVARCHAR(50) NOT NULL PRIMARY KEY,
    Version NVARCHAR(200),
    ApplicationID NVARCHAR(50),
    MessageID NVARCHAR(100),
    FileName NVARCHAR(200),
    Sender NVARCHAR(50),
    Receiver NVARCHAR(50),
    SendTime DATETIME,
    ZoneTime DATETIME,
    ShareTime DATETIME,
    ReceiveTime DATETIME,
    HostName NVARCHAR(100),
    LogState NVARCHAR(20),
    IsSuccess BIT,
    Summary NTEXT
);

CREATE VIEW ReceiveConfigExtend AS SELECT * FROM ReceiveConfig;

CREATE VIEW SendConfigExtend AS SELECT * FROM SendConfig;

CREATE VIEW TransferMapExtend AS SELECT * FROM TransferMap;
