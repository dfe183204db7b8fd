-- Tables of the shop's database (MariaDB in place of SQL Server; see shared/DESIGN.md).

CREATE TABLE Languages (
  LanguageID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Code VARCHAR(10) NOT NULL,
  ImageName VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE PaymentTypes (
  PaymentTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE PaymentTypeTranslations (
  PaymentTypeID INT NOT NULL,
  LanguageID INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  PRIMARY KEY (PaymentTypeID, LanguageID)
);

CREATE TABLE Customers (
  CustomerID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL, CompanyName VARCHAR(255) NULL, ParentCustomerID INT NULL, SupplierID INT NULL,
  Address VARCHAR(255) NULL, City VARCHAR(100) NULL, ZipCode VARCHAR(20) NULL, Country VARCHAR(10) NULL, VAT VARCHAR(50) NULL,
  ImageName VARCHAR(255) NULL, ContactPerson VARCHAR(255) NULL, ContactNumber VARCHAR(50) NULL, ContactEmail VARCHAR(255) NULL,
  BankName VARCHAR(255) NULL, AccountNumber VARCHAR(50) NULL, SwiftNumber VARCHAR(50) NULL, IbanNumber VARCHAR(50) NULL, DomainName VARCHAR(255) NULL,
  isSocialMediaSharingEnabled BOOLEAN NOT NULL DEFAULT 1, OrderConfirmationOnlyForISPs BOOLEAN NOT NULL DEFAULT 0,
  SalesEmail VARCHAR(255) NULL, SupportEmail VARCHAR(255) NULL, SalesLinkEmail VARCHAR(255) NULL, Website VARCHAR(255) NULL,
  OrderNotificationAlarmWeeks INT NULL
);

CREATE TABLE Customers_PaymentTypes (
  CustomerID INT NOT NULL,
  PaymentTypeID INT NOT NULL,
  PRIMARY KEY (CustomerID, PaymentTypeID)
);

CREATE TABLE Customers_Languages (
  CustomerID INT NOT NULL,
  LanguageID INT NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (CustomerID, LanguageID)
);

CREATE TABLE Users (
  UserID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  Name VARCHAR(255) NULL, PhoneNumber VARCHAR(50) NULL, Email VARCHAR(255) NULL, EmailForInvoices VARCHAR(255) NULL,
  DiscountPercentage DOUBLE NULL
);

-- Orders and the payment pages (issue 14): orders, suborders, order items and what hangs on them.
CREATE TABLE OrderStatuses (
  OrderStatusID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE PaymentAuthorizationStatuses (
  PaymentAuthorizationStatusID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE Orders (
  OrderID INT AUTO_INCREMENT PRIMARY KEY,
  OrderCreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  OrderIdManual VARCHAR(50) NULL,
  OrderStatusID INT NOT NULL DEFAULT 1,
  OrderStatusDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PaymentAuthorizationStatusID INT NULL,
  CustomerID INT NOT NULL,
  UserID INT NULL,
  Purchaseorderno VARCHAR(100) NULL, UserDepartment VARCHAR(255) NULL, UserCompanyName VARCHAR(255) NULL,
  InvoiceRecipient VARCHAR(255) NULL, InvoiceAddress VARCHAR(255) NULL, InvoiceAddress2 VARCHAR(255) NULL, InvoiceAddress3 VARCHAR(255) NULL,
  InvoiceCity VARCHAR(100) NULL, InvoicePostalCode VARCHAR(20) NULL, InvoiceCountry VARCHAR(10) NULL, InvoicePhoneNumber VARCHAR(50) NULL,
  InvoiceRecipientEmail VARCHAR(255) NULL, PhoneNumber VARCHAR(50) NULL, Email VARCHAR(255) NULL,
  DeliveryRecipient VARCHAR(255) NULL, DeliveryAddress VARCHAR(255) NULL, DeliveryAddress2 VARCHAR(255) NULL, DeliveryAddress3 VARCHAR(255) NULL,
  DeliveryCity VARCHAR(100) NULL, DeliveryPostalCode VARCHAR(20) NULL, DeliveryCountry VARCHAR(10) NULL, DeliveryCompanyName VARCHAR(255) NULL,
  DeliveryPhoneNumber VARCHAR(50) NULL, DeliveryEmail VARCHAR(255) NULL, DeliveryInstructions VARCHAR(1000) NULL, DeliveryAddressType VARCHAR(50) NULL,
  VAT VARCHAR(50) NULL, EANNumber VARCHAR(50) NULL, Comment VARCHAR(1000) NULL, PackingType VARCHAR(50) NULL,
  PaymentTypeID INT NULL, isPaymentReceived BOOLEAN NULL, PaymentTermID INT NULL,
  OrderAmount DECIMAL(18,4) NULL, AdjustedAmount DECIMAL(18,4) NULL, RemainingCapturableAmount DECIMAL(18,4) NULL,
  CurrencyID INT NULL, VATPercentage DOUBLE NULL, LanguageCode VARCHAR(10) NULL,
  InternalNote LONGTEXT NULL, AuthorisationErrorMessage LONGTEXT NULL, OrderFileName VARCHAR(255) NULL,
  ePayTxnID VARCHAR(100) NULL, ePayOrderID VARCHAR(100) NULL, ePayAmmount INT NULL, ePayCurrency INT NULL, ePayDate VARCHAR(20) NULL,
  ePayTime VARCHAR(20) NULL, ePayTxnFee INT NULL, ePayPaymentType INT NULL, ePayCardNo VARCHAR(50) NULL, ePayFraud INT NULL,
  ePayPayerCountry VARCHAR(10) NULL, ePayIssuerCountry VARCHAR(10) NULL, ePayHash VARCHAR(100) NULL,
  LN31ID INT NULL, LastUpdateDate DATETIME NULL, LastUpdatedByUserID INT NULL,
  UserBudgetID INT NULL, UserBudgetAmount DECIMAL(18,4) NULL,
  isAuthorized BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isInternalOrder BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Suborders (
  SuborderID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SuborderNumber VARCHAR(50) NULL,
  SupplierID INT NULL,
  DeliveryDate DATETIME NULL,
  TransportationCost DECIMAL(18,4) NULL, TransportationBasicCost DECIMAL(18,4) NULL,
  TransportationHandlingCost DECIMAL(18,4) NULL, TransportationOriginalHandlingCost DECIMAL(18,4) NULL,
  TransportationOrganisation VARCHAR(255) NULL, WarehouseID INT NULL, IsPickupatWarehouse BOOLEAN NULL
);

CREATE TABLE OrderItems (
  OrderItemID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SuborderID INT NULL,
  OrderItemCreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  OrderItemIdManual VARCHAR(50) NULL,
  ProductID INT NOT NULL,
  ProductionLineID INT NOT NULL,
  ProductionLinePriceID INT NULL,
  Quantity INT NOT NULL,
  ProductColorID INT NULL, ProductSizeID INT NULL, DiscountPercentage DOUBLE NULL,
  TransportationCost DECIMAL(18,4) NULL, TransportationHandlingCost DECIMAL(18,4) NULL,
  UpdatedTransportationCost DECIMAL(18,4) NULL, AdditionalTransporationCost DECIMAL(18,4) NULL,
  ShippingFee DECIMAL(18,4) NULL, OrderitemCustomFee DECIMAL(18,4) NULL,
  AdjustedProductPrice DECIMAL(18,4) NULL, AdjustedCostPrice DECIMAL(18,4) NULL,
  Comment VARCHAR(1000) NULL, InternalNote LONGTEXT NULL, LogoGUID VARCHAR(50) NULL,
  isEmailLogolater BOOLEAN NULL, isExpressOrder BOOLEAN NOT NULL DEFAULT 0, isTransportationFree BOOLEAN NOT NULL DEFAULT 0,
  isTransportationHandlingCostFree BOOLEAN NOT NULL DEFAULT 0, isTransportationCalculated BOOLEAN NOT NULL DEFAULT 0,
  UserResponse BOOLEAN NULL, isPlacedBelowMPQ BOOLEAN NOT NULL DEFAULT 0, MPQNotificationSent BOOLEAN NULL,
  TransportationServiceType VARCHAR(100) NULL, TransportationOrganisation VARCHAR(255) NULL,
  ShippingCompany VARCHAR(100) NULL, TrackingNumber VARCHAR(100) NULL, ShippingMethod VARCHAR(100) NULL,
  IsPickupatWarehouse BOOLEAN NULL, IsShipmentInvoice BOOLEAN NULL, EstimatedArrivalDate DATETIME NULL,
  OrderitemUpdateDate DATETIME NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductionLines (
  ProductionLineID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  ProductionDate DATETIME NOT NULL,
  DeliveryDate DATETIME NOT NULL,
  DiscountPercentage DOUBLE NULL
);

CREATE TABLE Products (
  ProductID INT AUTO_INCREMENT PRIMARY KEY,
  ProductIdManual VARCHAR(50) NULL,
  SupplierID INT NULL,
  ImageName VARCHAR(255) NULL,
  ProductBatchID INT NULL,
  ParentProductID INT NULL,
  MinimumOrder INT NULL,
  MinimumProductionOrder INT NULL,
  PiecesPerUnit INT NOT NULL DEFAULT 1,
  UnitWeight DOUBLE NOT NULL DEFAULT 0,
  UnitsPerCarton INT NULL,
  FixedUnits BOOLEAN NOT NULL DEFAULT 0,
  AllowOrderSampleWithoutLogo BOOLEAN NOT NULL DEFAULT 0,
  SampleWithoutLogoPrice DECIMAL(18,4) NULL,
  AllowOrderSampleWithLogo BOOLEAN NOT NULL DEFAULT 0,
  SampleWithLogoPrice DECIMAL(18,4) NULL,
  FixedLogoTypeID INT NULL,
  FixedNumberOfColors INT NULL,
  isInternalStockProduct BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(3) NOT NULL
);

CREATE TABLE OrderItemFiles (
  OrderItemFileID INT AUTO_INCREMENT PRIMARY KEY,
  OrderItemID INT NOT NULL,
  FileTypeID INT NOT NULL,
  FileTitle VARCHAR(255) NULL,
  FileName VARCHAR(255) NOT NULL
);

CREATE TABLE FileTypes (
  FileTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE OrderItemStates (
  OrderItemStateID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Name VARCHAR(255) NULL,
  isAutomatic BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE OrderItems_OrderItemStates (
  OrderItemID INT NOT NULL,
  OrderItemStateID INT NOT NULL,
  Properties LONGTEXT NULL,
  StartTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UpdateTime DATETIME NULL,
  EndTime DATETIME NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (OrderItemID, OrderItemStateID)
);

CREATE TABLE Countries (
  CountryID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(250) NOT NULL,
  Alpha2Code VARCHAR(2) NOT NULL
);

CREATE TABLE UserBudgets (
  UserBudgetID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL,
  isEnabled BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE OrderNotifications (
  OrderNotificationID INT AUTO_INCREMENT PRIMARY KEY,
  SuborderID INT NOT NULL,
  NotificationMessage LONGTEXT NULL,
  NotificationSentUTC DATETIME NOT NULL DEFAULT UTC_TIMESTAMP
);

CREATE TABLE OrderDesigns (
  OrderDesignID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NULL,
  CustomerID INT NULL,
  CompanyName VARCHAR(255) NULL,
  UserName VARCHAR(255) NULL,
  Email VARCHAR(255) NULL,
  ProductName VARCHAR(255) NULL,
  ArtNo VARCHAR(100) NULL,
  ProductDescription LONGTEXT NULL,
  LogoPosition VARCHAR(255) NULL
);

CREATE TABLE OrderDesignFiles (
  OrderDesignFileID INT AUTO_INCREMENT PRIMARY KEY,
  OrderDesignID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL
);

CREATE TABLE Invoices (
  InvoiceID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SubOrderID INT NULL,
  OrderItemID INT NULL,
  InvoiceType VARCHAR(50) NOT NULL,
  InvoiceNumber VARCHAR(100) NULL,
  InvoiceData LONGTEXT NULL,
  CurrentINVDetails LONGTEXT NULL,
  isShipmentInvoice BOOLEAN NULL,
  DispatchDate DATETIME NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Translations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL
);

CREATE TABLE CurrencyExchangeRateLists (
  CurrencyExchangeRateListID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE CurrencyExchangeRates (
  CurrencyExchangeRateID INT AUTO_INCREMENT PRIMARY KEY,
  CurrencyExchangeRateListID INT NOT NULL,
  CurrencyID INT NOT NULL,
  ExchangeRate DECIMAL(18,4) NOT NULL
);
