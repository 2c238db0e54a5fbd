CREATE TABLE T_Customer (
    ID varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(50),
    Age int,
    Creator nvarchar(50),
    CreateTime datetime
);
