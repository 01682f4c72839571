-- Stand-in for the .Text (DotText) database on SQL Server: the tables and columns that MiteFen's
-- queries read, in .Text's types, for the SQLite file behind stubs/SqlClient.cs.
-- Dates are kept as text, yyyy-MM-dd HH:mm:ss.
CREATE TABLE blog_Config
(
	BlogID INTEGER PRIMARY KEY,
	Title NVARCHAR(100),
	SubTitle NVARCHAR(250),
	Host NVARCHAR(100)
);

CREATE TABLE blog_Content
(
	ID INTEGER PRIMARY KEY,
	BlogID INT,
	PostType INT,
	ParentID INT,
	Active BIT,
	Author NVARCHAR(50),
	Title NVARCHAR(255),
	TitleUrl NVARCHAR(255),
	DateAdded DATETIME,
	DateUpdated DATETIME,
	Text NTEXT,
	FeedBackCount INT
);
