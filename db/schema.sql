-- The SelnoVex news site's database for Microsoft SQL Server (collation Chinese_PRC_CI_AS):
-- tables, the procedures sp_jfnewsdata and sp_jfpage, and the rows needed before the first sign-in.

CREATE TABLE JF_News (
	NewsID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_JF_News PRIMARY KEY,
	Title nvarchar(200) NOT NULL DEFAULT N'',
	sTitle nvarchar(200) NULL DEFAULT N'',
	Content ntext NULL,
	FileName nvarchar(100) NOT NULL DEFAULT N'',
	DatePath nvarchar(100) NOT NULL DEFAULT N'',
	CategoryID nvarchar(255) NOT NULL,
	InputDate datetime NOT NULL DEFAULT getdate(),
	KeyWord nvarchar(200) NULL DEFAULT N'',
	Author nvarchar(100) NULL DEFAULT N'',
	Editer nvarchar(100) NULL DEFAULT N'',
	Source nvarchar(100) NULL DEFAULT N'',
	Click int NOT NULL DEFAULT 0,
	Auditing bit NOT NULL DEFAULT 0,
	Recommend bit NOT NULL DEFAULT 0,
	TempletID int NOT NULL DEFAULT 0,
	TitleColor nvarchar(50) NULL DEFAULT N'',
	sTitleColor nvarchar(50) NULL DEFAULT N'',
	InputUser nvarchar(50) NULL DEFAULT N'',
	NotPage bit NOT NULL DEFAULT 0,
	TitleNews bit NOT NULL DEFAULT 0,
	ObjUrl nvarchar(255) NULL DEFAULT N'',
	SpecialtyNewsID nvarchar(1000) NULL DEFAULT N'',
	PicPath nvarchar(255) NULL DEFAULT N'',
	PicDepict nvarchar(1000) NULL DEFAULT N'',
	NewsRate nvarchar(50) NULL DEFAULT N'',
	isdel bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE JF_Review (
	ReviewID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	NewsID int NOT NULL,
	ReviewName nvarchar(50) NULL,
	ReviewContent ntext NULL,
	FromIP nvarchar(50) NULL,
	InputDate datetime NOT NULL DEFAULT getdate()
)
GO

CREATE TABLE JF_Category (
	CategoryID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	CategoryName nvarchar(100) NOT NULL,
	CategoryRoot int NOT NULL,
	CategoryParent nvarchar(255) NOT NULL DEFAULT N'0',
	Orders int NOT NULL DEFAULT 0,
	CompriseCategoryCount int NOT NULL DEFAULT 0,
	SubCategoryCount int NOT NULL DEFAULT 0,
	CategoryPath nvarchar(100) NULL,
	FileExt nvarchar(10) NULL,
	CategorySet nvarchar(255) NULL,
	CategoryIndexTemplet ntext NULL,
	CategorySubPageTemplet ntext NULL,
	NewsTemplet ntext NULL,
	CategoryDir nvarchar(255) NULL,
	CategoryDomain nvarchar(255) NULL,
	PageSize int NOT NULL,
	CategoryNavigation ntext NULL,
	NewsNavigation ntext NULL,
	AutoUpdate bit NOT NULL DEFAULT 0,
	CategoryDate datetime NOT NULL DEFAULT getdate()
)
GO

CREATE TABLE JF_Templet (
	tid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	title nvarchar(100) NULL,
	Templet ntext NULL,
	TempletType nvarchar(50) NULL,
	remark nvarchar(255) NULL
)
GO

CREATE TABLE JF_Index (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	IndexTemplet ntext NULL,
	IndexPath nvarchar(255) NULL,
	AutoUpdate bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE JF_Setup (
	YourDomain nvarchar(255) NULL,
	RegisterNO nvarchar(100) NOT NULL DEFAULT N'',
	FileSize int NOT NULL,
	FileType nvarchar(255) NOT NULL DEFAULT N'',
	PhotoNews nvarchar(500) NULL,
	FiltrationWord ntext NULL,
	RemoteImageSavePath int NOT NULL DEFAULT 0,
	PageWordCount int NULL,
	ReviewTemplet ntext NULL,
	WordWatermark nvarchar(100) NULL,
	WatermarkType nvarchar(1) NOT NULL DEFAULT N'0',
	NewsReviewTemplet ntext NULL,
	CharSet nvarchar(20) NOT NULL,
	SearchTime int NOT NULL DEFAULT 0,
	SearchFullTxt bit NOT NULL DEFAULT 0,
	PrivateJSDirPath nvarchar(255) NULL,
	PrivateJSWebUrl nvarchar(255) NULL
)
GO

CREATE TABLE JF_User (
	UserID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	UserName nvarchar(50) NOT NULL,
	UserPwd nvarchar(50) NOT NULL,
	NickName nvarchar(50) NULL,
	NewsState bit NOT NULL DEFAULT 0,
	IsAdmin bit NOT NULL DEFAULT 0,
	CategoryID nvarchar(4000) NULL DEFAULT N'',
	SystemSet nvarchar(4000) NULL DEFAULT N'',
	LogCount int NOT NULL DEFAULT 0,
	ErrLogCount int NOT NULL DEFAULT 0
)
GO

CREATE TABLE JF_Log (
	lid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	UserName nvarchar(50) NULL,
	LoginIP nvarchar(50) NULL,
	OS nvarchar(50) NULL,
	IsError bit NOT NULL DEFAULT 0,
	ErrorPwd nvarchar(50) NULL,
	DateAndTime datetime NOT NULL DEFAULT getdate()
)
GO

CREATE TABLE JF_Editor (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	EditorName nvarchar(50) NULL
)
GO

CREATE TABLE JF_FromManage (
	FromID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	FromName nvarchar(100) NULL,
	FromPath nvarchar(255) NULL
)
GO

CREATE TABLE JF_UrlManage (
	Urlid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	UrlName nvarchar(100) NULL,
	UrlPath nvarchar(255) NULL
)
GO

CREATE TABLE JF_FileManage (
	Fid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	FolderTitle nvarchar(100) NULL,
	FolderName nvarchar(100) NULL,
	FolderPath nvarchar(255) NOT NULL,
	WebUrl nvarchar(255) NULL,
	Root int NOT NULL,
	ParentID nvarchar(255) NOT NULL DEFAULT N'0',
	SubCount int NOT NULL DEFAULT 0,
	CompriseCount int NOT NULL DEFAULT 0,
	Orders int NOT NULL DEFAULT 0
)
GO

CREATE TABLE JF_PrivateJS (
	pid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	JSTitle nvarchar(100) NULL,
	JSContent ntext NULL,
	JSFileName nvarchar(100) NULL
)
GO

CREATE TABLE JF_Task (
	Tid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	TaskType nvarchar(255) NULL,
	TaskTime nvarchar(2) NULL,
	TaskCategoryID nvarchar(1000) NULL
)
GO

CREATE TABLE JF_SCategory (
	SpecialtyID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	SpecialtyName nvarchar(100) NULL,
	DirName nvarchar(100) NULL,
	DirPath nvarchar(255) NULL,
	WebPath nvarchar(255) NULL,
	Remark nvarchar(255) NULL,
	FileExt nvarchar(10) NULL
)
GO

CREATE TABLE JF_SNews (
	SpecialtyNewsID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title nvarchar(200) NULL,
	Editer nvarchar(50) NULL,
	Content ntext NULL,
	FileName nvarchar(100) NULL,
	SpecialtyID int NOT NULL
)
GO

CREATE TABLE JF_GetNews (
	gid int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title nvarchar(100) NULL,
	CategoryID nvarchar(255) NULL,
	GetCount int NOT NULL DEFAULT 0,
	FolderID int NOT NULL DEFAULT 0,
	Auditing bit NOT NULL DEFAULT 0,
	IsOver bit NOT NULL DEFAULT 0,
	ListUrl nvarchar(255) NULL,
	SNextPage ntext NULL,
	ENextPage ntext NULL,
	SNewsUrl ntext NULL,
	ENewsUrl ntext NULL,
	STitle ntext NULL,
	ETitle ntext NULL,
	SContent ntext NULL,
	EContent ntext NULL,
	SAuthor ntext NULL,
	EAuthor ntext NULL,
	SSource ntext NULL,
	ESource ntext NULL,
	SNewsNextPage ntext NULL,
	ENewsNextPage ntext NULL,
	SAd ntext NULL,
	EAd ntext NULL,
	CharSet nvarchar(20) NULL,
	Remark nvarchar(255) NULL
)
GO

CREATE TABLE JF_AdsCategory (
	AdsCategoryID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	CategoryName nvarchar(100) NULL,
	Height int NULL,
	Width int NULL,
	Remark nvarchar(255) NULL
)
GO

CREATE TABLE JF_Ads (
	AdsID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	AdsName nvarchar(100) NULL,
	AdsCategoryID int NOT NULL,
	AdsType nvarchar(20) NULL,
	MediaUrl nvarchar(255) NULL,
	ObjUrl nvarchar(255) NULL,
	Remark nvarchar(255) NULL,
	AdsState bit NOT NULL DEFAULT 0,
	CurrentSCount int NOT NULL DEFAULT 0,
	Width int NULL,
	Height int NULL,
	SProportion int NOT NULL DEFAULT 1,
	ShowState bit NOT NULL DEFAULT 0,
	ClickState bit NOT NULL DEFAULT 0,
	ShowCount int NOT NULL DEFAULT 0,
	ClickCount int NOT NULL DEFAULT 0,
	ShowFiltrationIP bit NOT NULL DEFAULT 0,
	ClickFiltrationIP bit NOT NULL DEFAULT 0,
	ClickTime int NOT NULL DEFAULT 0,
	ShowTime int NOT NULL DEFAULT 0,
	Arranged datetime NULL
)
GO

CREATE TABLE JF_AdsLog (
	AID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	AdsID int NOT NULL,
	AdsCategoryID int NULL,
	OpType nvarchar(10) NULL,
	AccessTime datetime NULL,
	AccessIP nvarchar(50) NULL,
	ClickTime datetime NULL,
	ClickIP nvarchar(50) NULL,
	ShowTime datetime NULL
)
GO

CREATE TABLE JF_VoteClass (
	VoteClassID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title nvarchar(200) NULL,
	Type nvarchar(20) NULL,
	DateAndTime datetime NOT NULL DEFAULT getdate()
)
GO

CREATE TABLE JF_Vote (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	VoteOper nvarchar(200) NULL,
	VoteClassID int NOT NULL,
	StatCount int NOT NULL DEFAULT 0
)
GO

-- Every data job of the site. @SqlType picks the branch; a value not listed does nothing.
-- ExecuteSql runs @SqlCommand followed directly by @ID (no space, no quotes) and returns what it returns.
CREATE PROCEDURE sp_jfnewsdata
	@SqlType nvarchar(20) = NULL,
	@SqlCommand nvarchar(max) = NULL,
	@ID int = NULL,
	@NewsID int = NULL,
	@Title nvarchar(200) = N'',
	@Content ntext = NULL,
	@filename nvarchar(100) = N'',
	@datepath nvarchar(100) = N'',
	@CategoryID nvarchar(255) = N'',
	@InputDate datetime = NULL,
	@KeyWord nvarchar(200) = N'',
	@Author nvarchar(100) = N'',
	@Editer nvarchar(100) = N'',
	@Source nvarchar(100) = N'',
	@Click int = 0,
	@Auditing bit = 0,
	@sTitle nvarchar(200) = N'',
	@Recommend bit = 0,
	@TitleColor nvarchar(50) = N'',
	@sTitleColor nvarchar(50) = N'',
	@TempletID int = 0,
	@InputUser nvarchar(50) = N'',
	@NotPage bit = 0,
	@SpecialtyNewsID nvarchar(1000) = N'',
	@TitleNews bit = 0,
	@ObjUrl nvarchar(255) = N'',
	@PicPath nvarchar(255) = N'',
	@PicDepict nvarchar(1000) = N'',
	@NewsRate nvarchar(50) = N'',
	@ReviewName nvarchar(50) = N'',
	@ReviewContent ntext = NULL,
	@FromIP nvarchar(50) = N'',
	@AdsID int = NULL,
	@AdsCategoryID int = NULL,
	@AccessTime datetime = NULL,
	@AccessIP nvarchar(50) = N'',
	@OPType nvarchar(10) = N''
AS
DECLARE @sql nvarchar(max)
IF @SqlType = N'ExecuteSql'
BEGIN
	SET @sql = @SqlCommand + ISNULL(CONVERT(nvarchar(20), @ID), N'')
	EXEC (@sql)
END
ELSE IF @SqlType = N'NewsAdd'
	INSERT INTO JF_News (Title, Content, FileName, DatePath, CategoryID, InputDate, KeyWord, Author, Editer, Click,
		Auditing, sTitle, Recommend, Source, TitleColor, sTitleColor, TempletID, InputUser, NotPage, SpecialtyNewsID,
		TitleNews, ObjUrl, PicPath, PicDepict, NewsRate, isdel)
	VALUES (ISNULL(@Title, N''), @Content, ISNULL(@filename, N''), ISNULL(@datepath, N''), ISNULL(@CategoryID, N''),
		ISNULL(@InputDate, GETDATE()), ISNULL(@KeyWord, N''), ISNULL(@Author, N''), ISNULL(@Editer, N''), ISNULL(@Click, 0),
		ISNULL(@Auditing, 0), ISNULL(@sTitle, N''), ISNULL(@Recommend, 0), ISNULL(@Source, N''), ISNULL(@TitleColor, N''),
		ISNULL(@sTitleColor, N''), ISNULL(@TempletID, 0), ISNULL(@InputUser, N''), ISNULL(@NotPage, 0),
		ISNULL(@SpecialtyNewsID, N''), ISNULL(@TitleNews, 0), ISNULL(@ObjUrl, N''), ISNULL(@PicPath, N''),
		ISNULL(@PicDepict, N''), ISNULL(@NewsRate, N''), 0)
ELSE IF @SqlType = N'NewsUpdate'
	UPDATE JF_News SET Title = ISNULL(@Title, N''), Content = @Content, InputDate = ISNULL(@InputDate, InputDate),
		KeyWord = ISNULL(@KeyWord, N''), Author = ISNULL(@Author, N''), Editer = ISNULL(@Editer, N''),
		Click = ISNULL(@Click, 0), Auditing = ISNULL(@Auditing, 0), sTitle = ISNULL(@sTitle, N''),
		Recommend = ISNULL(@Recommend, 0), Source = ISNULL(@Source, N''), TitleColor = ISNULL(@TitleColor, N''),
		sTitleColor = ISNULL(@sTitleColor, N''), TempletID = ISNULL(@TempletID, 0), NotPage = ISNULL(@NotPage, 0),
		SpecialtyNewsID = ISNULL(@SpecialtyNewsID, N''), TitleNews = ISNULL(@TitleNews, 0), ObjUrl = ISNULL(@ObjUrl, N''),
		PicPath = ISNULL(@PicPath, N''), PicDepict = ISNULL(@PicDepict, N''), NewsRate = ISNULL(@NewsRate, N''), isdel = 0
	WHERE NewsID = @NewsID
ELSE IF @SqlType = N'NewsDel'
	UPDATE JF_News SET isdel = 1 WHERE NewsID = @NewsID
ELSE IF @SqlType = N'ReviewAdd'
	INSERT INTO JF_Review (NewsID, ReviewName, ReviewContent, FromIP, InputDate)
	VALUES (@NewsID, ISNULL(@ReviewName, N''), @ReviewContent, ISNULL(@FromIP, N''), GETDATE())
ELSE IF @SqlType = N'AdsLogAdd'
	INSERT INTO JF_AdsLog (AdsID, AdsCategoryID, AccessTime, AccessIP, OpType)
	VALUES (@AdsID, @AdsCategoryID, ISNULL(@AccessTime, GETDATE()), ISNULL(@AccessIP, N''), ISNULL(@OPType, N''))
ELSE IF @SqlType = N'ClickAdsLogAdd'
	INSERT INTO JF_AdsLog (AdsID, AdsCategoryID, ClickTime, ClickIP, OpType)
	VALUES (@AdsID, @AdsCategoryID, ISNULL(@AccessTime, GETDATE()), ISNULL(@AccessIP, N''), ISNULL(@OPType, N''))
GO

-- One page of rows, or (@docount = 1) the number of rows, of @Tables under the alias a.
CREATE PROCEDURE sp_jfpage
	@Tables nvarchar(255) = NULL,
	@PrimaryKey nvarchar(100) = NULL,
	@Fields nvarchar(4000) = N'*',
	@Filter nvarchar(max) = NULL,
	@Sort nvarchar(255) = NULL,
	@pageindex int = 1,
	@pagesize int = 10,
	@docount bit = 0
AS
DECLARE @sql nvarchar(max), @where nvarchar(max), @first int, @last int
SET @where = N''
IF ISNULL(@Filter, N'') <> N''
	SET @where = N' WHERE ' + @Filter
IF @docount = 1
	SET @sql = N'SELECT COUNT(*) FROM ' + @Tables + N' a' + @where
ELSE
BEGIN
	IF ISNULL(@Sort, N'') = N''
		SET @Sort = @PrimaryKey
	IF ISNULL(@Fields, N'') = N''
		SET @Fields = N'*'
	IF @pageindex IS NULL OR @pageindex < 1
		SET @pageindex = 1
	IF @pagesize IS NULL OR @pagesize < 1
		SET @pagesize = 10
	SET @first = (@pageindex - 1) * @pagesize + 1
	SET @last = @pageindex * @pagesize
	SET @sql = N'SELECT * FROM (SELECT ' + @Fields + N', ROW_NUMBER() OVER (ORDER BY ' + @Sort + N') AS JF_RowNo FROM '
		+ @Tables + N' a' + @where + N') t WHERE JF_RowNo BETWEEN ' + CONVERT(nvarchar(20), @first) + N' AND '
		+ CONVERT(nvarchar(20), @last) + N' ORDER BY JF_RowNo'
END
EXEC (@sql)
GO

INSERT INTO JF_User (UserName, UserPwd, NickName, NewsState, IsAdmin, CategoryID, SystemSet, LogCount, ErrLogCount)
VALUES (N'admin', N'uTg4414WtrA=', N'admin', 1, 1, N'', N'', 0, 0)
GO

INSERT INTO JF_Setup (YourDomain, RegisterNO, FileSize, FileType, PhotoNews, FiltrationWord, RemoteImageSavePath,
	PageWordCount, ReviewTemplet, WordWatermark, WatermarkType, NewsReviewTemplet, CharSet, SearchTime, SearchFullTxt,
	PrivateJSDirPath, PrivateJSWebUrl)
VALUES (N'127.0.0.1', N'', 2048, N'jpg,jpeg,gif,png,bmp,swf,rar,zip,doc,txt', N'', N'', 0,
	0, N'<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>[JF:Title]</title></head><body><a href="[JF:NewsPath]">[JF:Title]</a>[JF:loop ReviewCount=10]<p>[JF:ReviewName] [JF:ReviewIP] [JF:Year]-[JF:Month]-[JF:Day] [JF:Hour]:[JF:Minute]<br>[JF:Content]</p>[/JF:loop]<p>[JF:ListPage]</p></body></html>',
	N'', N'0', N'[JF:loop ReviewCount=5]<p>[JF:ReviewName]: [JF:Content]</p>[/JF:loop]', N'utf-8', 5, 0,
	N'', N'')
GO
