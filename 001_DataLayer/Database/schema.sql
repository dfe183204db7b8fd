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

-- Customers, users, admin users, roles and sign-in (issue 12)
CREATE TABLE Customers (
  CustomerID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL, CompanyName VARCHAR(255) NULL, ParentCustomerID INT NULL, SupplierID INT NULL,
  Address VARCHAR(255) NULL, City VARCHAR(100) NULL, ZipCode VARCHAR(20) NULL, Country VARCHAR(10) NULL, VAT VARCHAR(50) NULL,
  LayoutColor VARCHAR(50) NULL, FontColor VARCHAR(50) NULL, FontType VARCHAR(100) NULL, ImageName VARCHAR(255) NULL, BackgroundImage VARCHAR(255) NULL,
  SapID VARCHAR(50) NULL, LinkFacebook VARCHAR(255) NULL, LinkInstagram VARCHAR(255) NULL, LinkTwitter VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0, ShowFixedPrices BOOLEAN NOT NULL DEFAULT 0, ShowProductUnits BOOLEAN NOT NULL DEFAULT 0,
  AllowOrderSample BOOLEAN NOT NULL DEFAULT 0, PasswordProtected BOOLEAN NOT NULL DEFAULT 0, LN31ID VARCHAR(50) NULL,
  ContactPerson VARCHAR(255) NULL, ContactNumber VARCHAR(50) NULL, ContactEmail VARCHAR(255) NULL, RegistrationNumber VARCHAR(50) NULL,
  BankName VARCHAR(255) NULL, AccountNumber VARCHAR(50) NULL, IFSC VARCHAR(50) NULL, SwiftNumber VARCHAR(50) NULL, IbanNumber VARCHAR(50) NULL,
  LinkGoogleplus VARCHAR(255) NULL, LinkLinkedin VARCHAR(255) NULL, isPrivate VARCHAR(10) NULL, DomainName VARCHAR(255) NULL,
  isWebShopActive BOOLEAN NOT NULL DEFAULT 0, DefaultLanguageID INT NOT NULL DEFAULT 0, DefaultCurrencyID INT NOT NULL DEFAULT 0, HomePageCategoryID INT NULL,
  FirstSubcategoryRule BOOLEAN NOT NULL DEFAULT 0, isSocialMediaSharingEnabled BOOLEAN NOT NULL DEFAULT 1, ShowPricesIncludingVAT BOOLEAN NOT NULL DEFAULT 0,
  ShowSupplierRating BOOLEAN NOT NULL DEFAULT 0, ShowAdvancedSearchBranding BOOLEAN NOT NULL DEFAULT 0, PaymentTermsNumberOfDays INT NOT NULL DEFAULT 0,
  DefaultInvoiceType INT NOT NULL DEFAULT 0, PDPNoBrandingConfirmation BOOLEAN NOT NULL DEFAULT 1, OrderConfirmationOnlyForISPs BOOLEAN NOT NULL DEFAULT 0,
  EnableProductRoles BOOLEAN NOT NULL DEFAULT 0, ShowAdvancedSearchColors BOOLEAN NOT NULL DEFAULT 1, ShowAdvancedSearchPrices BOOLEAN NOT NULL DEFAULT 1,
  ShowSortByFilter BOOLEAN NOT NULL DEFAULT 1, ShowFiltersOnHomePage BOOLEAN NOT NULL DEFAULT 0, RequireUsersApproval BOOLEAN NOT NULL DEFAULT 0,
  UseChildCurrencyWhenPossible BOOLEAN NOT NULL DEFAULT 0, ShowJoinOrdersOnHomePage BOOLEAN NOT NULL DEFAULT 1, UseManualIdWhenSortingByNewestOldest BOOLEAN NOT NULL DEFAULT 0,
  ShowAllProductsInSortByFilter BOOLEAN NOT NULL DEFAULT 1, EnableProductTags BOOLEAN NOT NULL DEFAULT 0, ShowCategoriesOnHomePage BOOLEAN NOT NULL DEFAULT 0,
  ShopDetailsName VARCHAR(255) NULL, EnableCookiePolicy BOOLEAN NOT NULL DEFAULT 0, ChangeDeliveryDateText BOOLEAN NOT NULL DEFAULT 0,
  TreatDeliveryWeeksAsDaysForISPs BOOLEAN NOT NULL DEFAULT 0, EnableNewsletterSignupLink BOOLEAN NOT NULL DEFAULT 1, IsSendEmailCheckedByDefault BOOLEAN NOT NULL DEFAULT 1,
  IsOpenBook BOOLEAN NOT NULL DEFAULT 0, SalesEmail VARCHAR(255) NULL, SupportEmail VARCHAR(255) NULL, SalesLinkEmail VARCHAR(255) NULL, Website VARCHAR(255) NULL,
  OrderNotificationAlarmWeeks INT NULL, FavIcon VARCHAR(255) NULL, IsWebshopEnableStatus BOOLEAN NOT NULL DEFAULT 0,
  CustomerUpdateDate DATETIME NULL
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
  Password VARCHAR(255) NULL, UserGuid CHAR(36) NULL, Name VARCHAR(255) NULL, JobPosition VARCHAR(255) NULL,
  CompanyName VARCHAR(255) NULL, PhoneNumber VARCHAR(50) NULL, Username VARCHAR(255) NULL, Email VARCHAR(255) NULL, EmailForInvoices VARCHAR(255) NULL,
  Address VARCHAR(255) NULL, Address2 VARCHAR(255) NULL, Address3 VARCHAR(255) NULL, City VARCHAR(100) NULL, PostalCode VARCHAR(20) NULL,
  Country VARCHAR(10) NULL, CountryID INT NULL, DeliveryCompanyName VARCHAR(255) NULL, DeliveryPhoneNumber VARCHAR(50) NULL,
  DeliveryContactPerson VARCHAR(255) NULL, DeliveryAddress VARCHAR(255) NULL, DeliveryAddress2 VARCHAR(255) NULL, DeliveryAddress3 VARCHAR(255) NULL,
  DeliveryCity VARCHAR(100) NULL, DeliveryPostalCode VARCHAR(20) NULL, DeliveryCountry VARCHAR(10) NULL, DeliveryCountryID INT NULL,
  DeliveryEmail VARCHAR(255) NULL, DeliveryInstructions VARCHAR(1000) NULL, Department VARCHAR(255) NULL, Comment VARCHAR(1000) NULL,
  ImageName VARCHAR(255) NULL, UserType VARCHAR(10) NULL, FirstLogin BOOLEAN NOT NULL DEFAULT 0, VAT VARCHAR(50) NULL,
  PaymentByInvoice BOOLEAN NULL, PaymentByCard BOOLEAN NULL, LanguageID INT NOT NULL DEFAULT 0, CurrencyID INT NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0, isSameAsInvoiceAddress BOOLEAN NULL, isTermsAndPolicyAccepted BOOLEAN NOT NULL DEFAULT 0,
  IsRequireUsersApproved BOOLEAN NULL, SupplierID INT NULL, UndersupplierID INT NULL, EANNumber VARCHAR(50) NULL, DiscountPercentage DOUBLE NULL,
  RewardPoints DECIMAL(18,4) NULL, FirstName VARCHAR(255) NULL, LastName VARCHAR(255) NULL, PanNumber VARCHAR(50) NULL, WorkSite VARCHAR(255) NULL,
  PanImageName VARCHAR(255) NULL, GSTImageName VARCHAR(255) NULL, ROCImageName VARCHAR(255) NULL, KYCStatus BOOLEAN NULL, Salutation VARCHAR(50) NULL,
  UserCreatedDate DATETIME NULL, LastActivityDate DATETIME NULL
);

CREATE TABLE UsersDeliveryAddresses (
  UsersDeliveryAddressID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  DeliveryCompanyName VARCHAR(255) NULL, DeliveryContactPerson VARCHAR(255) NULL, DeliveryAddress VARCHAR(255) NULL,
  DeliveryAddress2 VARCHAR(255) NULL, DeliveryAddress3 VARCHAR(255) NULL, DeliveryCity VARCHAR(100) NULL, DeliveryPostalCode VARCHAR(20) NULL,
  DeliveryCountry VARCHAR(10) NULL, DeliveryCountryID INT NULL, DeliveryPhoneNumber VARCHAR(50) NULL, DeliveryEmail VARCHAR(255) NULL,
  DeliveryInstructions VARCHAR(1000) NULL, isDefaultAddress BOOLEAN NOT NULL DEFAULT 0, isAdditionalAddress BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE UserTokens (
  UserID INT NOT NULL,
  CustomerID INT NULL,
  Token VARCHAR(500) NOT NULL,
  TokenGeneratedTime VARCHAR(50) NULL,
  TokenExpiryInSeconds INT NULL
);

CREATE TABLE Roles (
  RoleID INT AUTO_INCREMENT PRIMARY KEY,
  RoleName VARCHAR(256) NOT NULL,
  LoweredRoleName VARCHAR(256) NOT NULL,
  Description VARCHAR(256) NULL,
  Code VARCHAR(256) NULL,
  Type VARCHAR(50) NULL
);

CREATE TABLE UsersInRoles (
  UserID INT NOT NULL,
  RoleID INT NOT NULL,
  PRIMARY KEY (UserID, RoleID)
);

CREATE TABLE AdminUsers (
  AdminUserID INT AUTO_INCREMENT PRIMARY KEY,
  Password VARCHAR(255) NULL, UserGuid CHAR(36) NULL, Name VARCHAR(255) NULL, JobPosition VARCHAR(255) NULL, EmployeeID VARCHAR(50) NULL,
  PhoneNumber VARCHAR(50) NULL, Email VARCHAR(255) NULL, VAT VARCHAR(50) NULL, StoreName VARCHAR(255) NULL, Address VARCHAR(255) NULL,
  City VARCHAR(100) NULL, PostalCode VARCHAR(20) NULL, Country VARCHAR(10) NULL, ImageName VARCHAR(255) NULL, isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE AdminUsersInRoles (
  AdminUserID INT NOT NULL,
  RoleID INT NOT NULL,
  PRIMARY KEY (AdminUserID, RoleID)
);

CREATE TABLE UserLogos (
  LogoID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL,
  UploadDate DATETIME NOT NULL
);

CREATE TABLE UserBudgets (
  UserBudgetID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  CurrencyID INT NOT NULL,
  AmountTotal DECIMAL(18,4) NOT NULL,
  AmountLeft DECIMAL(18,4) NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL,
  isEnabled BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE EmailOTPs (
  EmailOTPID INT AUTO_INCREMENT PRIMARY KEY,
  Email VARCHAR(255) NOT NULL,
  OTP INT NOT NULL,
  UserId INT NULL,
  UserName VARCHAR(255) NULL,
  CreatedOn DATETIME NOT NULL
);

CREATE TABLE CustomerThemes (
  ThemeID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  Name VARCHAR(100) NULL, Main VARCHAR(50) NULL, Lable VARCHAR(50) NULL, Alert VARCHAR(50) NULL, ButtonHover VARCHAR(50) NULL
);

CREATE TABLE Customers_Currencies (
  CustomerID INT NOT NULL,
  CurrencyID INT NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (CustomerID, CurrencyID)
);

CREATE TABLE CustomerUserGuides (
  CustomerID INT NOT NULL,
  LanguageID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL,
  PRIMARY KEY (CustomerID, LanguageID)
);

CREATE TABLE Customers_SocialMedias (
  CustomerID INT NOT NULL,
  SocialMediaID INT NOT NULL,
  PRIMARY KEY (CustomerID, SocialMediaID)
);

CREATE TABLE CustomerTranslations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  ObjectID INT NOT NULL,
  LanguageID INT NOT NULL,
  PropertyName VARCHAR(100) NOT NULL,
  PropertyValue LONGTEXT NULL
);
CREATE TABLE RewardCredits (
  RewardCreditID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  CampaignID INT NULL,
  OrderID INT NULL,
  RewardPoints DECIMAL(18,4) NULL,
  ExpiryDate VARCHAR(50) NULL,
  Status VARCHAR(20) NULL,
  Description VARCHAR(1000) NULL,
  Action VARCHAR(50) NULL,
  IsPointAdd BOOLEAN NOT NULL DEFAULT 1,
  CreatedOn DATETIME NOT NULL
);
CREATE TABLE WebshopMenus (
  Code VARCHAR(50) PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  URL VARCHAR(255) NOT NULL
);
-- end of issue 12's tables

-- Minimal copies of other areas' tables (the integrator joins their columns)
CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(10) NOT NULL
);

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE Orders (
  OrderID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  OrderCreationDate DATETIME NULL,
  OrderIdManual VARCHAR(50) NULL,
  UserBudgetID INT NULL,
  UserBudgetAmount DECIMAL(18,4) NULL
);

CREATE TABLE Campaigns (
  CampaignID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE ProductRoles (
  ProductRoleID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE ProductRoles_Users (
  ProductRoleID INT NOT NULL,
  UserID INT NOT NULL,
  PRIMARY KEY (ProductRoleID, UserID)
);

CREATE TABLE ProductTagsGroups (
  ProductTagsGroupID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE ProductTags (
  ProductTagID INT AUTO_INCREMENT PRIMARY KEY,
  ProductTagsGroupID INT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE ProductTags_Products (
  ProductTagID INT NOT NULL,
  ProductID INT NOT NULL,
  PRIMARY KEY (ProductTagID, ProductID)
);
