-- The tables and columns that the reports read.
CREATE TABLE SdReservations (
    ReservationID INT,
    ContactID INT,
    ProductID INT,
    MarketCategoryID INT,
    ReservationText3ID INT,
    Other_AccountID INT,
    Agent_AccountID INT,
    Group_ReservationID INT,
    Conf_ReservationID INT,
    GroupName VARCHAR(100),
    UserField1 VARCHAR(100),
    UserField3 VARCHAR(100),
    Remarks VARCHAR(1000),
    DateCreated DATETIME,
    DateArrival DATETIME,
    DateDepart DATETIME,
    Adults INT,
    Child1 INT,
    Child2 INT,
    Child3 INT,
    IsActive INT,
    IsConference INT,
    IsConfRoom INT,
    ChargeMaster INT
);

CREATE TABLE SdTransactions (
    ReservationID INT,
    ProductID INT,
    PaymentTypeID INT,
    ExpenseTypeID INT,
    LevyID INT,
    Cancel_TransactionID INT,
    Amount DECIMAL(18,2)
);

CREATE TABLE SdContacts (
    ContactID INT,
    FirstName VARCHAR(100),
    LastName VARCHAR(100),
    TelNumberCell VARCHAR(50),
    EmailAddress VARCHAR(200),
    AddressPostalCity VARCHAR(100),
    AddressHomeCity VARCHAR(100),
    ContactText1ID INT,
    ContactText2ID INT
);

CREATE TABLE SdAccounts (
    AccountID INT,
    Name VARCHAR(100)
);

CREATE TABLE SdlProducts (
    ProductID INT,
    ProductTypeID INT,
    Name VARCHAR(100)
);

CREATE TABLE SdlProductTypes (
    ProductTypeID INT,
    ProductTypeType INT,
    Description VARCHAR(100)
);

CREATE TABLE SdlContactText1s (
    ContactText1ID INT,
    Name VARCHAR(100)
);

CREATE TABLE SdlContactText2s (
    ContactText2ID INT,
    Name VARCHAR(100)
);

CREATE TABLE SdlMarketCategories (
    MarketCategoryID INT,
    Name VARCHAR(100)
);

CREATE TABLE SdlReservationText3s (
    ReservationText3ID INT,
    Name VARCHAR(100)
);
