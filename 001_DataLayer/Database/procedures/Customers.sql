-- Procedures of customers, users, admin users, roles and sign-in.
DELIMITER //

-- A BIT sent in a table-valued parameter (JSON text: "True", "False", "1", "0") as BOOLEAN.
CREATE FUNCTION JsonBit(v VARCHAR(10)) RETURNS BOOLEAN DETERMINISTIC
BEGIN
  RETURN CASE WHEN v IS NULL THEN NULL ELSE v IN ('true', '1') END;
END //

-- T-SQL's LEN, as the inline SQL of the DataLayer calls it.
CREATE FUNCTION LEN(v LONGTEXT) RETURNS INT DETERMINISTIC
BEGIN
  RETURN CHAR_LENGTH(RTRIM(v));
END //

-- ---- Roles ----

CREATE PROCEDURE GetRoles(IN Type VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT r.RoleID, r.RoleName, r.LoweredRoleName, r.Description, r.Code
  FROM Roles r
  WHERE IFNULL(Type, '') = '' OR r.Type = Type
  ORDER BY r.RoleName;
END //

CREATE PROCEDURE UsersInRoles_GetRolesForUser(IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.RoleID, r.RoleName, r.LoweredRoleName, r.Description, r.Code
  FROM Roles r JOIN UsersInRoles ur ON ur.RoleID = r.RoleID
  WHERE ur.UserID = UserID
  ORDER BY r.RoleName;
END //

CREATE PROCEDURE AdminUsersInRoles_GetRolesForAdminUser(IN AdminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.RoleID, r.RoleName, r.LoweredRoleName, r.Description, r.Code
  FROM Roles r JOIN AdminUsersInRoles ar ON ar.RoleID = r.RoleID
  WHERE ar.AdminUserID = AdminUserID
  ORDER BY r.RoleName;
END //

CREATE PROCEDURE CreateRole(IN RoleName VARCHAR(256), IN Description VARCHAR(256), IN Code VARCHAR(256), OUT RoleID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Roles r WHERE r.LoweredRoleName = LOWER(RoleName)) THEN
    SET RoleID = NULL;
  ELSE
    INSERT INTO Roles (RoleName, LoweredRoleName, Description, Code) VALUES (RoleName, LOWER(RoleName), Description, Code);
    SET RoleID = LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE UsersInRoles_AddUserToRole(IN RoleID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT IGNORE INTO UsersInRoles (UserID, RoleID)
  SELECT u.UserID, r.RoleID FROM Users u, Roles r WHERE u.UserID = UserID AND r.RoleID = RoleID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AdminUsersInRoles_AddAdminUserToRole(IN RoleID INT, IN AdminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT IGNORE INTO AdminUsersInRoles (AdminUserID, RoleID)
  SELECT a.AdminUserID, r.RoleID FROM AdminUsers a, Roles r WHERE a.AdminUserID = AdminUserID AND r.RoleID = RoleID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- 0: deleted; -1: no such role; -2: the role still has users and DeleteOnlyIfRoleIsEmpty.
CREATE PROCEDURE DeleteRole(IN RoleName VARCHAR(256), IN DeleteOnlyIfRoleIsEmpty BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE id INT;
  SELECT r.RoleID INTO id FROM Roles r WHERE r.LoweredRoleName = LOWER(RoleName);
  IF id IS NULL THEN
    SET RETURN_VALUE = -1;
  ELSEIF IFNULL(DeleteOnlyIfRoleIsEmpty, 0) = 1
     AND (EXISTS (SELECT 1 FROM UsersInRoles ur WHERE ur.RoleID = id) OR EXISTS (SELECT 1 FROM AdminUsersInRoles ar WHERE ar.RoleID = id)) THEN
    SET RETURN_VALUE = -2;
  ELSE
    DELETE FROM UsersInRoles WHERE RoleID = id;
    DELETE FROM AdminUsersInRoles WHERE RoleID = id;
    DELETE FROM Roles WHERE RoleID = id;
    SET RETURN_VALUE = 0;
  END IF;
END //

-- Takes a user (UserID) or an admin user (AdminUserID) out of a role. 0: done; -1: was not in it.
CREATE PROCEDURE DeleteUserFromRole(IN RoleName VARCHAR(256), IN UserID INT, IN AdminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  IF UserID IS NOT NULL THEN
    DELETE ur FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID
    WHERE ur.UserID = UserID AND r.LoweredRoleName = LOWER(RoleName);
  ELSE
    DELETE ar FROM AdminUsersInRoles ar JOIN Roles r ON r.RoleID = ar.RoleID
    WHERE ar.AdminUserID = AdminUserID AND r.LoweredRoleName = LOWER(RoleName);
  END IF;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 0, -1);
END //

CREATE PROCEDURE RoleExists(IN RoleName VARCHAR(256), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Roles r WHERE r.LoweredRoleName = LOWER(RoleName));
END //

CREATE PROCEDURE UsersInRoles_IsUserInRole(IN RoleName VARCHAR(256), IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID
                             WHERE ur.UserID = UserID AND r.LoweredRoleName = LOWER(RoleName));
END //

CREATE PROCEDURE AdminUsersInRoles_IsAdminUserInRole(IN RoleName VARCHAR(256), IN AdminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM AdminUsersInRoles ar JOIN Roles r ON r.RoleID = ar.RoleID
                             WHERE ar.AdminUserID = AdminUserID AND r.LoweredRoleName = LOWER(RoleName));
END //

-- ---- Admin users ----

CREATE PROCEDURE GetAdminUsers(IN AdminUserID INT, IN Deleted BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT a.AdminUserID, a.Name, a.JobPosition, a.EmployeeID, a.PhoneNumber, a.Email, a.VAT, a.StoreName,
         a.Address, a.City, a.PostalCode, a.Country, a.ImageName, a.isDeleted
  FROM AdminUsers a
  WHERE (AdminUserID IS NULL OR a.AdminUserID = AdminUserID) AND (IFNULL(Deleted, 0) = 1 OR a.isDeleted = 0);
END //

CREATE PROCEDURE CreateAdminUser(IN Password VARCHAR(255), IN Name VARCHAR(255), IN JobPosition VARCHAR(255), IN EmployeeID VARCHAR(50),
  IN PhoneNumber VARCHAR(50), IN Email VARCHAR(255), IN VAT VARCHAR(50), IN StoreName VARCHAR(255), IN Address VARCHAR(255),
  IN City VARCHAR(100), IN PostalCode VARCHAR(20), IN Country VARCHAR(10), IN ImageName VARCHAR(255), IN isDeleted BOOLEAN,
  IN UserGuid CHAR(36), OUT adminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO AdminUsers (Password, UserGuid, Name, JobPosition, EmployeeID, PhoneNumber, Email, VAT, StoreName, Address, City, PostalCode, Country, ImageName, isDeleted)
  VALUES (Password, UserGuid, Name, JobPosition, EmployeeID, PhoneNumber, Email, VAT, StoreName, Address, City, PostalCode, Country, ImageName, IFNULL(isDeleted, 0));
  SET adminUserID = LAST_INSERT_ID();
END //

CREATE PROCEDURE UpdateAdminUser(IN AdminUserTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE AdminUsers a, JSON_TABLE(AdminUserTableParameter, '$[*]' COLUMNS(
      AdminUserID INT PATH '$.AdminUserID', Name VARCHAR(255) PATH '$.Name', JobPosition VARCHAR(255) PATH '$.JobPosition',
      EmployeeID VARCHAR(50) PATH '$.EmployeeID', PhoneNumber VARCHAR(50) PATH '$.PhoneNumber', Email VARCHAR(255) PATH '$.Email',
      VAT VARCHAR(50) PATH '$.VAT', StoreName VARCHAR(255) PATH '$.StoreName', Address VARCHAR(255) PATH '$.Address',
      City VARCHAR(100) PATH '$.City', PostalCode VARCHAR(20) PATH '$.PostalCode', Country VARCHAR(10) PATH '$.Country',
      ImageName VARCHAR(255) PATH '$.ImageName', isDeleted VARCHAR(10) PATH '$.isDeleted')) j
  SET a.Name = j.Name, a.JobPosition = j.JobPosition, a.EmployeeID = j.EmployeeID, a.PhoneNumber = j.PhoneNumber, a.Email = j.Email,
      a.VAT = j.VAT, a.StoreName = j.StoreName, a.Address = j.Address, a.City = j.City, a.PostalCode = j.PostalCode,
      a.Country = j.Country, a.ImageName = j.ImageName, a.isDeleted = IFNULL(JsonBit(j.isDeleted), 0)
  WHERE a.AdminUserID = j.AdminUserID;
END //

-- 1: deleted (marked isDeleted); 0: no such admin user.
CREATE PROCEDURE DeleteAdminUser(IN AdminUserID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE AdminUsers a SET a.isDeleted = 1 WHERE a.AdminUserID = AdminUserID AND a.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- A new password for the admin user of that e-mail; with oldPassword only while the stored one is still that.
CREATE PROCEDURE UpdateAdminUserSetPassword(IN hashedPassword VARCHAR(255), IN email VARCHAR(255), IN userGuid CHAR(36), IN oldPassword VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  UPDATE AdminUsers a SET a.Password = hashedPassword, a.UserGuid = userGuid
  WHERE a.Email = email AND (oldPassword IS NULL OR a.Password = oldPassword);
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AdminUsersInRoles_GetAdminUsersInRole(IN RoleName VARCHAR(256), OUT RETURN_VALUE INT)
BEGIN
  SELECT a.AdminUserID, a.Name, a.JobPosition, a.EmployeeID, a.PhoneNumber, a.Email, a.VAT, a.StoreName,
         a.Address, a.City, a.PostalCode, a.Country, a.ImageName, a.isDeleted
  FROM AdminUsers a
  JOIN AdminUsersInRoles ar ON ar.AdminUserID = a.AdminUserID
  JOIN Roles r ON r.RoleID = ar.RoleID
  WHERE r.LoweredRoleName = LOWER(RoleName)
  ORDER BY a.Name;
END //

-- ---- User logos ----

CREATE PROCEDURE CreateUserLogos(IN UserLogosTableParameter LONGTEXT, OUT NumberOfLogosCreated INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO UserLogos (UserID, FileName, UploadDate)
  SELECT j.UserID, j.FileName, NOW()
  FROM JSON_TABLE(UserLogosTableParameter, '$[*]' COLUMNS(UserID INT PATH '$.UserID', FileName VARCHAR(255) PATH '$.FileName')) j;
  SET NumberOfLogosCreated = ROW_COUNT();
END //

CREATE PROCEDURE DeleteUserLogo(IN LogoID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM UserLogos WHERE UserLogos.LogoID = LogoID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- ---- User budgets ----

CREATE PROCEDURE GetUserBudgets(IN UserID INT, IN History BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT b.UserBudgetID, b.CurrencyID, cur.Code AS CurrencyCode, b.AmountTotal, b.AmountLeft, b.ValidFrom, b.ValidTo, b.isEnabled
  FROM UserBudgets b LEFT JOIN Currencies cur ON cur.CurrencyID = b.CurrencyID
  WHERE b.UserID = UserID AND (IFNULL(History, 0) = 1 OR b.ValidTo >= NOW())
  ORDER BY b.ValidFrom;

  SELECT o.UserBudgetID, o.OrderID, o.OrderCreationDate, o.OrderIdManual, o.UserBudgetAmount
  FROM Orders o JOIN UserBudgets b ON b.UserBudgetID = o.UserBudgetID
  WHERE b.UserID = UserID;
END //

CREATE PROCEDURE GetUserCurrentBudget(IN UserID INT, IN CurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT b.UserID, b.AmountLeft, b.ValidFrom, b.ValidTo
  FROM UserBudgets b
  WHERE b.UserID = UserID AND b.CurrencyID = CurrencyID AND b.isEnabled = 1 AND NOW() BETWEEN b.ValidFrom AND b.ValidTo;
END //

-- 0: created; -1: ValidFrom after ValidTo; -2: overlaps another budget period of the user.
CREATE PROCEDURE CreateUserBudget(IN UserID INT, IN CurrencyID INT, IN AmountTotal DECIMAL(18,4), IN ValidFrom DATETIME, IN ValidTo DATETIME, OUT RETURN_VALUE INT)
BEGIN
  IF ValidFrom IS NULL OR ValidFrom > ValidTo THEN
    SET RETURN_VALUE = -1;
  ELSEIF EXISTS (SELECT 1 FROM UserBudgets b WHERE b.UserID = UserID AND b.ValidFrom <= ValidTo AND b.ValidTo >= ValidFrom) THEN
    SET RETURN_VALUE = -2;
  ELSE
    INSERT INTO UserBudgets (UserID, CurrencyID, AmountTotal, AmountLeft, ValidFrom, ValidTo, isEnabled)
    VALUES (UserID, CurrencyID, AmountTotal, AmountTotal, ValidFrom, ValidTo, 1);
    SET RETURN_VALUE = 0;
  END IF;
END //

-- 0: updated; -1: ValidFrom after ValidTo; -2: overlaps another budget period; -3: no such budget; -4: AmountLeft above AmountTotal.
CREATE PROCEDURE UpdateUserBudget(IN UserBudgetID INT, IN UserID INT, IN CurrencyID INT, IN AmountTotal DECIMAL(18,4), IN AmountLeft DECIMAL(18,4),
  IN ValidFrom DATETIME, IN ValidTo DATETIME, IN IsEnabled BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM UserBudgets b WHERE b.UserBudgetID = UserBudgetID) THEN
    SET RETURN_VALUE = -3;
  ELSEIF ValidFrom IS NULL OR ValidFrom > ValidTo THEN
    SET RETURN_VALUE = -1;
  ELSEIF EXISTS (SELECT 1 FROM UserBudgets b WHERE b.UserID = UserID AND b.UserBudgetID <> UserBudgetID AND b.ValidFrom <= ValidTo AND b.ValidTo >= ValidFrom) THEN
    SET RETURN_VALUE = -2;
  ELSEIF IFNULL(AmountLeft, 0) > AmountTotal THEN
    SET RETURN_VALUE = -4;
  ELSE
    UPDATE UserBudgets b
    SET b.UserID = UserID, b.CurrencyID = CurrencyID, b.AmountTotal = AmountTotal, b.AmountLeft = IFNULL(AmountLeft, b.AmountLeft),
        b.ValidFrom = ValidFrom, b.ValidTo = ValidTo, b.isEnabled = IFNULL(IsEnabled, b.isEnabled)
    WHERE b.UserBudgetID = UserBudgetID;
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE EnableDisableUserBudget(IN UserBudgetID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE UserBudgets b SET b.isEnabled = NOT b.isEnabled WHERE b.UserBudgetID = UserBudgetID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

CREATE PROCEDURE DeleteUserBudget(IN UserBudgetID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM UserBudgets WHERE UserBudgets.UserBudgetID = UserBudgetID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- ---- E-mail OTPs ----

CREATE PROCEDURE AddEmailOTP(IN Email VARCHAR(255), IN OTP INT, IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO EmailOTPs (Email, OTP, UserId, CreatedOn) VALUES (Email, OTP, UserId, NOW());
END //

CREATE PROCEDURE AddSignUpEmailOTP(IN Email VARCHAR(255), IN OTP INT, IN UserName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO EmailOTPs (Email, OTP, UserName, CreatedOn) VALUES (Email, OTP, UserName, NOW());
END //

CREATE PROCEDURE ValidateEmailOTP(IN Email VARCHAR(255), IN OTP INT, IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT COUNT(*) FROM EmailOTPs e WHERE e.Email = Email AND e.OTP = OTP AND e.UserId = UserId;
END //

CREATE PROCEDURE ValidateSignUpEmailOTP(IN Email VARCHAR(255), IN OTP INT, IN UserName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT COUNT(*) FROM EmailOTPs e WHERE e.Email = Email AND e.OTP = OTP AND e.UserName = UserName;
END //

CREATE PROCEDURE GetContact(IN UserName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT u.UserID AS UserId, u.Email FROM Users u WHERE u.Username = UserName AND u.isDeleted = 0;
END //

CREATE PROCEDURE GetCustomerName(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.Name FROM Users u JOIN Customers c ON c.CustomerID = u.CustomerID WHERE u.UserID = UserId;
END //

-- ---- Users ----

-- A user with what GetUser and GetUsers read beside the Users columns.
CREATE VIEW UserDetails AS
SELECT u.*, c.Name AS CustomerName, l.Code AS UserLanguageCode, cur.Code AS UserCurrencyCode,
       co.Name AS CountryName, dco.Name AS DeliveryCountryName,
       (SELECT b.UserBudgetID FROM UserBudgets b WHERE b.UserID = u.UserID AND b.isEnabled = 1 AND NOW() BETWEEN b.ValidFrom AND b.ValidTo LIMIT 1) AS UserActiveBudgetID,
       c.RequireUsersApproval, c.LayoutColor AS CustomerTheme, c.ImageName AS CustomerImage, c.DomainName, c.ContactNumber, c.ContactEmail,
       c.Website AS CustomerWebsite, c.IsWebshopEnableStatus AS IsWebshopDropdownEnableStatus, c.IsOpenBook AS IsOpenBookEnableStatus, c.ParentCustomerID
FROM Users u
JOIN Customers c ON c.CustomerID = u.CustomerID
LEFT JOIN Languages l ON l.LanguageID = u.LanguageID
LEFT JOIN Currencies cur ON cur.CurrencyID = u.CurrencyID
LEFT JOIN Countries co ON co.Alpha2Code = u.Country
LEFT JOIN Countries dco ON dco.Alpha2Code = u.DeliveryCountry //

CREATE PROCEDURE GetUser(IN UserID INT, IN DistributorUserID INT, IN Deleted BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT d.* FROM UserDetails d WHERE d.UserID = UserID AND (d.isDeleted = 0 OR IFNULL(Deleted, 0) = 1)
    AND (DistributorUserID IS NULL OR d.DistributorUserID = DistributorUserID);
  SELECT ur.UserID, r.RoleID, r.Code, r.RoleName FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = UserID;
  SELECT t.UserID, t.Token FROM UserTokens t WHERE t.UserID = UserID;
  SELECT a.*, co.Name AS DeliveryCountryName FROM UsersDeliveryAddresses a LEFT JOIN Countries co ON co.Alpha2Code = a.DeliveryCountry WHERE a.UserID = UserID;
  SELECT pu.UserID, p.ProductRoleID, p.Name AS ProductRoleName FROM Users_ProductRoles pu JOIN ProductRoles p ON p.ProductRoleID = pu.ProductRoleID WHERE pu.UserID = UserID;
END //

CREATE PROCEDURE GetUsers(IN PageSize INT, IN PageIndex INT, IN Deleted BOOLEAN, IN CustomerID INT, IN RoleID INT, IN IsRequireUsersApproved BOOLEAN,
  IN Username VARCHAR(255), IN Name VARCHAR(255), IN CompanyName VARCHAR(255), IN Email VARCHAR(255), IN CountryCode VARCHAR(10), IN RoleCode VARCHAR(256),
  IN DistributorUserID INT, IN IncludChildShopUsers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE skip INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT d.*, COUNT(*) OVER () AS TotalItemsCount
  FROM UserDetails d
  WHERE (d.CustomerID = CustomerID OR (IFNULL(IncludChildShopUsers, 0) = 1 AND d.ParentCustomerID = CustomerID))
    AND d.isDeleted = IFNULL(Deleted, 0)
    AND (IFNULL(RoleID, 0) = 0 OR EXISTS (SELECT 1 FROM UsersInRoles ur WHERE ur.UserID = d.UserID AND ur.RoleID = RoleID))
    AND (RoleCode IS NULL OR EXISTS (SELECT 1 FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = d.UserID AND r.Code = RoleCode))
    AND (IFNULL(IsRequireUsersApproved, 0) = 0 OR d.IsRequireUsersApproved = 1)
    AND (Username IS NULL OR d.Username LIKE CONCAT('%', Username, '%'))
    AND (Name IS NULL OR d.Name LIKE CONCAT('%', Name, '%'))
    AND (CompanyName IS NULL OR d.CompanyName LIKE CONCAT('%', CompanyName, '%'))
    AND (Email IS NULL OR d.Email LIKE CONCAT('%', Email, '%'))
    AND (CountryCode IS NULL OR d.Country = CountryCode)
    AND (DistributorUserID IS NULL OR d.DistributorUserID = DistributorUserID)
  ORDER BY d.UserID
  LIMIT skip, PageSize;
  SELECT ur.UserID, r.RoleID, r.Code, r.RoleName
  FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID JOIN UserDetails d ON d.UserID = ur.UserID
  WHERE d.CustomerID = CustomerID OR (IFNULL(IncludChildShopUsers, 0) = 1 AND d.ParentCustomerID = CustomerID);
  SELECT pu.UserID, p.ProductRoleID, p.Name AS ProductRoleName
  FROM Users_ProductRoles pu JOIN ProductRoles p ON p.ProductRoleID = pu.ProductRoleID JOIN Users u ON u.UserID = pu.UserID
  WHERE u.CustomerID = CustomerID;
END //

CREATE PROCEDURE GetUsersInactiveMoreThan12Months(IN PageSize INT, IN PageIndex INT, IN CustomerID INT, IN IncludChildShopUsers BOOLEAN,
  IN ShowDeletedUsers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE skip INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT d.UserID, d.CustomerID, d.CustomerName, d.Username, d.Name, d.CompanyName, d.Email, d.Country, d.UserCreatedDate, d.LastActivityDate,
         CAST(TIMESTAMPDIFF(HOUR, IFNULL(d.LastActivityDate, d.UserCreatedDate), NOW()) / 24 AS DECIMAL(18,4)) AS InactiveDays,
         CAST(TIMESTAMPDIFF(DAY, IFNULL(d.LastActivityDate, d.UserCreatedDate), NOW()) / 30 AS DECIMAL(18,4)) AS Inactivemonths,
         COUNT(*) OVER () AS TotalItemsCount
  FROM UserDetails d
  WHERE (CustomerID IS NULL OR d.CustomerID = CustomerID OR (IFNULL(IncludChildShopUsers, 0) = 1 AND d.ParentCustomerID = CustomerID))
    AND (d.isDeleted = 0 OR IFNULL(ShowDeletedUsers, 0) = 1)
    AND IFNULL(d.LastActivityDate, d.UserCreatedDate) < NOW() - INTERVAL 12 MONTH
  ORDER BY d.UserID
  LIMIT skip, PageSize;
END //

CREATE PROCEDURE GetSearchUsers(IN SearchName VARCHAR(255), IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT u.UserID, u.Name, u.Email, u.UserType, u.CustomerID
  FROM Users u
  WHERE u.CustomerID = CustomerID AND u.isDeleted = 0 AND u.Name LIKE CONCAT('%', SearchName, '%')
  ORDER BY u.Name;
END //

CREATE PROCEDURE CreateUser(IN Password VARCHAR(255), IN UserGuid CHAR(36), IN Name VARCHAR(255), IN JobPosition VARCHAR(255), IN CompanyName VARCHAR(255),
  IN PhoneNumber VARCHAR(50), IN Username VARCHAR(255), IN Email VARCHAR(255), IN EmailForInvoices VARCHAR(255), IN Address VARCHAR(255),
  IN Address2 VARCHAR(255), IN Address3 VARCHAR(255), IN City VARCHAR(100), IN PostalCode VARCHAR(20), IN Country VARCHAR(10), IN CountryID INT,
  IN DeliveryCompanyName VARCHAR(255), IN DeliveryPhoneNumber VARCHAR(50), IN DeliveryContactPerson VARCHAR(255), IN DeliveryAddress VARCHAR(255),
  IN DeliveryAddress2 VARCHAR(255), IN DeliveryAddress3 VARCHAR(255), IN DeliveryCity VARCHAR(100), IN DeliveryPostalCode VARCHAR(20),
  IN DeliveryCountry VARCHAR(10), IN DeliveryCountryID INT, IN DeliveryEmail VARCHAR(255), IN DeliveryInstructions VARCHAR(1000),
  IN Department VARCHAR(255), IN Comment VARCHAR(1000), IN ImageName VARCHAR(255), IN UserType VARCHAR(10), IN FirstLogin BOOLEAN, IN VAT VARCHAR(50),
  IN PaymentByInvoice BOOLEAN, IN PaymentByCard BOOLEAN, IN CustomerID INT, IN LanguageID INT, IN CurrencyID INT, IN isDeleted BOOLEAN,
  IN RoleCode VARCHAR(256), IN isSameAsInvoiceAddress BOOLEAN, IN isTermsAndPolicyAccepted BOOLEAN, IN IsRequireUsersApproved BOOLEAN,
  IN SupplierID INT, IN UndersupplierID INT, IN EANNumber VARCHAR(50), IN DiscountPercentage DOUBLE, IN RewardPoints DECIMAL(18,4),
  IN FirstName VARCHAR(255), IN LastName VARCHAR(255), IN PanNumber VARCHAR(50), IN WorkSite VARCHAR(255), IN PanImageName VARCHAR(255),
  IN GSTImageName VARCHAR(255), IN ROCImageName VARCHAR(255), IN KYCStatus BOOLEAN, IN Salutation VARCHAR(50), OUT UserID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Users (Password, UserGuid, Name, JobPosition, CompanyName, PhoneNumber, Username, Email, EmailForInvoices, Address, Address2, Address3,
    City, PostalCode, Country, CountryID, DeliveryCompanyName, DeliveryPhoneNumber, DeliveryContactPerson, DeliveryAddress, DeliveryAddress2,
    DeliveryAddress3, DeliveryCity, DeliveryPostalCode, DeliveryCountry, DeliveryCountryID, DeliveryEmail, DeliveryInstructions, Department, Comment,
    ImageName, UserType, FirstLogin, VAT, PaymentByInvoice, PaymentByCard, CustomerID, LanguageID, CurrencyID, isDeleted, isSameAsInvoiceAddress,
    isTermsAndPolicyAccepted, IsRequireUsersApproved, SupplierID, UndersupplierID, EANNumber, DiscountPercentage, RewardPoints, FirstName, LastName,
    PanNumber, WorkSite, PanImageName, GSTImageName, ROCImageName, KYCStatus, Salutation, UserCreatedDate)
  VALUES (Password, UserGuid, Name, JobPosition, CompanyName, PhoneNumber, Username, Email, EmailForInvoices, Address, Address2, Address3,
    City, PostalCode, Country, CountryID, DeliveryCompanyName, DeliveryPhoneNumber, DeliveryContactPerson, DeliveryAddress, DeliveryAddress2,
    DeliveryAddress3, DeliveryCity, DeliveryPostalCode, DeliveryCountry, DeliveryCountryID, DeliveryEmail, DeliveryInstructions, Department, Comment,
    ImageName, UserType, IFNULL(FirstLogin, 0), VAT, PaymentByInvoice, PaymentByCard, CustomerID, IFNULL(LanguageID, 0), IFNULL(CurrencyID, 0),
    IFNULL(isDeleted, 0), isSameAsInvoiceAddress, IFNULL(isTermsAndPolicyAccepted, 0), IsRequireUsersApproved, SupplierID, UndersupplierID, EANNumber,
    DiscountPercentage, RewardPoints, FirstName, LastName, PanNumber, WorkSite, PanImageName, GSTImageName, ROCImageName, KYCStatus, Salutation, NOW());
  SET UserID = LAST_INSERT_ID();
  INSERT INTO UsersInRoles (UserID, RoleID) SELECT UserID, r.RoleID FROM Roles r WHERE r.Code = RoleCode;
END //

-- 1: saved; 2: no such user.
CREATE PROCEDURE UpdateUser(IN UserName VARCHAR(255), IN Name VARCHAR(255), IN JobPosition VARCHAR(255), IN CompanyName VARCHAR(255),
  IN PhoneNumber VARCHAR(50), IN Email VARCHAR(255), IN EmailForInvoices VARCHAR(255), IN Address VARCHAR(255),
  IN Address2 VARCHAR(255), IN Address3 VARCHAR(255), IN City VARCHAR(100), IN PostalCode VARCHAR(20), IN Country VARCHAR(10), IN CountryID INT,
  IN DeliveryCompanyName VARCHAR(255), IN DeliveryPhoneNumber VARCHAR(50), IN DeliveryContactPerson VARCHAR(255), IN DeliveryAddress VARCHAR(255),
  IN DeliveryAddress2 VARCHAR(255), IN DeliveryAddress3 VARCHAR(255), IN DeliveryCity VARCHAR(100), IN DeliveryPostalCode VARCHAR(20),
  IN DeliveryCountry VARCHAR(10), IN DeliveryCountryID INT, IN DeliveryEmail VARCHAR(255), IN DeliveryInstructions VARCHAR(1000),
  IN Department VARCHAR(255), IN Comment VARCHAR(1000), IN ImageName VARCHAR(255), IN UserType VARCHAR(10), IN FirstLogin BOOLEAN, IN VAT VARCHAR(50),
  IN PaymentByInvoice BOOLEAN, IN PaymentByCard BOOLEAN, IN CustomerID INT, IN LanguageID INT, IN CurrencyID INT, IN isDeleted BOOLEAN, IN UserID INT,
  IN RoleCode VARCHAR(256), IN PreviousRoleCode VARCHAR(256), IN isSameAsInvoiceAddress BOOLEAN, IN isTermsAndPolicyAccepted BOOLEAN,
  IN IsRequireUsersApproved BOOLEAN, IN SupplierID INT, IN UndersupplierID INT, IN EANNumber VARCHAR(50), IN DiscountPercentage DOUBLE,
  IN RewardPoints DECIMAL(18,4), IN PanImageName VARCHAR(255), IN GSTImageName VARCHAR(255), IN ROCImageName VARCHAR(255), IN KYCStatus BOOLEAN,
  IN FirstName VARCHAR(255), IN LastName VARCHAR(255), IN Salutation VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Users u WHERE u.UserID = UserID) THEN
    SET RETURN_VALUE = 2;
  ELSE
    UPDATE Users u SET u.Username = UserName, u.Name = Name, u.JobPosition = JobPosition, u.CompanyName = CompanyName, u.PhoneNumber = PhoneNumber,
      u.Email = Email, u.EmailForInvoices = EmailForInvoices, u.Address = Address, u.Address2 = Address2, u.Address3 = Address3, u.City = City,
      u.PostalCode = PostalCode, u.Country = Country, u.CountryID = CountryID, u.DeliveryCompanyName = DeliveryCompanyName,
      u.DeliveryPhoneNumber = DeliveryPhoneNumber, u.DeliveryContactPerson = DeliveryContactPerson, u.DeliveryAddress = DeliveryAddress,
      u.DeliveryAddress2 = DeliveryAddress2, u.DeliveryAddress3 = DeliveryAddress3, u.DeliveryCity = DeliveryCity, u.DeliveryPostalCode = DeliveryPostalCode,
      u.DeliveryCountry = DeliveryCountry, u.DeliveryCountryID = DeliveryCountryID, u.DeliveryEmail = DeliveryEmail, u.DeliveryInstructions = DeliveryInstructions,
      u.Department = Department, u.Comment = Comment, u.ImageName = ImageName, u.UserType = UserType, u.FirstLogin = IFNULL(FirstLogin, u.FirstLogin),
      u.VAT = VAT, u.PaymentByInvoice = PaymentByInvoice, u.PaymentByCard = PaymentByCard, u.CustomerID = IFNULL(CustomerID, u.CustomerID),
      u.LanguageID = IFNULL(LanguageID, u.LanguageID), u.CurrencyID = IFNULL(CurrencyID, u.CurrencyID), u.isDeleted = IFNULL(isDeleted, u.isDeleted),
      u.isSameAsInvoiceAddress = isSameAsInvoiceAddress, u.isTermsAndPolicyAccepted = IFNULL(isTermsAndPolicyAccepted, 0),
      u.IsRequireUsersApproved = IsRequireUsersApproved, u.SupplierID = SupplierID, u.UndersupplierID = UndersupplierID, u.EANNumber = EANNumber,
      u.DiscountPercentage = DiscountPercentage, u.RewardPoints = RewardPoints, u.PanImageName = PanImageName, u.GSTImageName = GSTImageName,
      u.ROCImageName = ROCImageName, u.KYCStatus = KYCStatus, u.FirstName = FirstName, u.LastName = LastName, u.Salutation = Salutation
    WHERE u.UserID = UserID;
    IF RoleCode IS NOT NULL AND NOT RoleCode <=> PreviousRoleCode THEN
      DELETE ur FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = UserID AND r.Code = PreviousRoleCode;
      INSERT IGNORE INTO UsersInRoles (UserID, RoleID) SELECT UserID, r.RoleID FROM Roles r WHERE r.Code = RoleCode;
    END IF;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE UpdateUserLanguageAndCurrency(IN LanguageID INT, IN CurrencyID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Users u SET u.LanguageID = LanguageID, u.CurrencyID = CurrencyID WHERE u.UserID = UserID;
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM Users u WHERE u.UserID = UserID), 1, 0);
END //

-- 1: deleted (marked isDeleted); -1: no such user.
CREATE PROCEDURE DeleteUser(IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Users u SET u.isDeleted = 1 WHERE u.UserID = UserID AND u.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, -1);
END //

-- The address's user, or 0 when there is no such address.
CREATE PROCEDURE UpdateUserDeliveryAddressDefaultStatus(IN UsersDeliveryAddressID INT, IN isDefaultAddress BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE uid INT;
  SELECT a.UserID INTO uid FROM UsersDeliveryAddresses a WHERE a.UsersDeliveryAddressID = UsersDeliveryAddressID;
  IF IFNULL(isDefaultAddress, 0) = 1 THEN
    UPDATE UsersDeliveryAddresses a SET a.isDefaultAddress = 0 WHERE a.UserID = uid;
  END IF;
  UPDATE UsersDeliveryAddresses a SET a.isDefaultAddress = IFNULL(isDefaultAddress, 0) WHERE a.UsersDeliveryAddressID = UsersDeliveryAddressID;
  SET RETURN_VALUE = IFNULL(uid, 0);
END //

-- The address's user, or 0 when there is no such address.
CREATE PROCEDURE DeleteUserDeliveryAddress(IN UsersDeliveryAddressID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE uid INT;
  SELECT a.UserID INTO uid FROM UsersDeliveryAddresses a WHERE a.UsersDeliveryAddressID = UsersDeliveryAddressID;
  DELETE FROM UsersDeliveryAddresses WHERE UsersDeliveryAddresses.UsersDeliveryAddressID = UsersDeliveryAddressID;
  SET RETURN_VALUE = IFNULL(uid, 0);
END //

-- Clears what names or reaches the person and marks the user deleted. 1: done; -1: no such user.
CREATE PROCEDURE DeleteUserPersonalData(IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Users u SET u.Name = NULL, u.FirstName = NULL, u.LastName = NULL, u.PhoneNumber = NULL, u.Email = NULL, u.EmailForInvoices = NULL,
    u.Address = NULL, u.Address2 = NULL, u.Address3 = NULL, u.City = NULL, u.PostalCode = NULL, u.DeliveryContactPerson = NULL,
    u.DeliveryPhoneNumber = NULL, u.DeliveryAddress = NULL, u.DeliveryAddress2 = NULL, u.DeliveryAddress3 = NULL, u.DeliveryCity = NULL,
    u.DeliveryPostalCode = NULL, u.DeliveryEmail = NULL, u.isDeleted = 1
  WHERE u.UserID = UserID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, -1);
  DELETE FROM UsersDeliveryAddresses WHERE UsersDeliveryAddresses.UserID = UserID;
END //

CREATE PROCEDURE UsernameExists(IN paramUsername VARCHAR(255), IN paramCustomerId INT, IN paramUserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT u.UserID FROM Users u
  WHERE u.Username = paramUsername AND u.CustomerID = paramCustomerId AND u.UserID <> IFNULL(paramUserId, 0) AND u.isDeleted = 0;
END //

-- Sign-in: the user of that name (within the customer, role and domain when given), else, where no role is asked
-- (basic authentication; the web-shop sign-in always names a role), the admin user of that e-mail.
CREATE PROCEDURE LoginUser(IN Username VARCHAR(255), IN CustomerID INT, IN RoleCode VARCHAR(256), IN Domain VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT u.UserID, u.Password, u.UserGuid
  FROM Users u JOIN Customers c ON c.CustomerID = u.CustomerID
  WHERE u.Username = Username AND u.isDeleted = 0
    AND (CustomerID IS NULL OR u.CustomerID = CustomerID)
    AND (Domain IS NULL OR c.DomainName = Domain)
    AND (RoleCode IS NULL OR EXISTS (SELECT 1 FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = u.UserID AND r.Code = RoleCode));
  SELECT a.AdminUserID AS UserID, a.Password, a.UserGuid FROM AdminUsers a WHERE a.Email = Username AND a.isDeleted = 0 AND RoleCode IS NULL;
END //

CREATE PROCEDURE IsUserInRole(IN UserID INT, IN RoleCode VARCHAR(256), OUT RETURN_VALUE INT)
BEGIN
  SELECT EXISTS (SELECT 1 FROM UsersInRoles ur JOIN Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = UserID AND r.Code = RoleCode);
END //

-- Forgotten password: a new one for that user of that customer; the user's e-mail, name and language, or 1 when there is no such user.
CREATE PROCEDURE UpdateUserPassword(IN hashedPassword VARCHAR(255), IN customerID INT, IN username VARCHAR(255), IN userGuid CHAR(36), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Users u SET u.Password = hashedPassword, u.UserGuid = userGuid
  WHERE u.Username = username AND u.CustomerID = customerID AND u.isDeleted = 0;
  IF ROW_COUNT() = 0 THEN
    SELECT 1 AS Result;
  ELSE
    SELECT u.Email, u.Name, l.Code FROM Users u LEFT JOIN Languages l ON l.LanguageID = u.LanguageID
    WHERE u.Username = username AND u.CustomerID = customerID AND u.isDeleted = 0;
  END IF;
END //

CREATE PROCEDURE UpdateUserSetPassword(IN hashedPassword VARCHAR(255), IN userID INT, IN userGuid CHAR(36), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Users u SET u.Password = hashedPassword, u.UserGuid = userGuid WHERE u.UserID = userID;
  SELECT u.Email, u.Name, l.Code FROM Users u LEFT JOIN Languages l ON l.LanguageID = u.LanguageID WHERE u.UserID = userID;
END //

CREATE PROCEDURE UsersInRoles_GetUsersInRole(IN RoleName VARCHAR(256), OUT RETURN_VALUE INT)
BEGIN
  SELECT u.* FROM Users u JOIN UsersInRoles ur ON ur.UserID = u.UserID JOIN Roles r ON r.RoleID = ur.RoleID
  WHERE r.LoweredRoleName = LOWER(RoleName)
  ORDER BY u.UserID;
END //

-- 1: the token is kept for the user; 0: no such user.
CREATE PROCEDURE UpdateToken(IN UserID INT, IN CustomerID INT, IN Token VARCHAR(500), IN TokenExpiryInSeconds INT, IN TokenGeneratedTime VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Users u WHERE u.UserID = UserID AND u.isDeleted = 0) THEN
    INSERT INTO UserTokens (UserID, CustomerID, Token, TokenGeneratedTime, TokenExpiryInSeconds) VALUES (UserID, CustomerID, Token, TokenGeneratedTime, TokenExpiryInSeconds);
    SET RETURN_VALUE = 1;
  ELSE
    SET RETURN_VALUE = 0;
  END IF;
END //

-- The admin's new password for the user; answers the number of users changed.
CREATE PROCEDURE UpdatePasswordByAdmin(IN UserId INT, IN AdminId INT, IN Password VARCHAR(255), IN UserGuid CHAR(36), OUT RETURN_VALUE INT)
BEGIN
  -- unread: AdminId (the admin who sets the password; the user's row keeps no record of who set it)
  UPDATE Users u SET u.Password = Password, u.UserGuid = UserGuid WHERE u.UserID = UserId;
  SELECT ROW_COUNT();
END //

CREATE PROCEDURE GetKYCStatus(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT IFNULL(u.KYCStatus, FALSE) AS KYCStatus, u.Email FROM Users u WHERE u.UserID = UserId;
END //

CREATE PROCEDURE GetUserRewardDetails(IN UserID INT, IN RewardId INT, IN TemplateName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  -- the approval mails (ChildRegister_Success, ParentShop_Approved) are handed the user's shop id: the shop's name then
  SELECT u.Name AS NAME, cmp.CampaignName, UserRewardPoints(u.UserID) AS BalancePoints, u.CompanyName
  FROM Users u LEFT JOIN Campaigns cmp ON cmp.CampaignId = RewardId
  WHERE u.UserID = UserID AND TemplateName NOT IN ('ChildRegister_Success', 'ParentShop_Approved')
  UNION ALL
  SELECT c.Name, cmp.CampaignName, NULL, IFNULL(c.CompanyName, c.Name)
  FROM Customers c LEFT JOIN Campaigns cmp ON cmp.CampaignId = RewardId
  WHERE c.CustomerID = UserID AND TemplateName IN ('ChildRegister_Success', 'ParentShop_Approved');
END //

-- ---- Customers ----

-- A customer with what GetCustomer and GetCustomers read beside the Customers columns.
CREATE VIEW CustomerDetails AS
SELECT c.*, p.DomainName AS ParentCustomerDomainName, p.Name AS ParentCustomerName, p.Address AS ParentCustomerAddress,
       p.City AS ParentCustomerCity, p.ZipCode AS ParentCustomerPostalCode, pco.Name AS ParentCustomerCountryName,
       p.ContactNumber AS ParentCustomerContactNumber, p.ContactEmail AS ParentCustomerContactEmail, p.VAT AS ParentCustomerVAT,
       p.RegistrationNumber AS ParentCustomerRegistrationNumber, p.BankName AS ParentCustomerBankName, p.AccountNumber AS ParentCustomerAccountNumber,
       p.IbanNumber AS ParentCustomerIbanNumber, p.SwiftNumber AS ParentCustomerSwiftNumber, p.SalesEmail AS ParentCustomerSalesEmail,
       p.SupportEmail AS ParentCustomerSupportEmail, p.SalesLinkEmail AS ParentCustomerSalesLinkEmail, p.Website AS ParentCustomerWebsite,
       s.Name AS SupplierName, co.Name AS CustomerCountryName, l.Code AS DefaultLanguageCode, cur.Code AS DefaultCurrencyCode,
       hc.PropertyValue AS HomePageCategoryName
FROM Customers c
LEFT JOIN Customers p ON p.CustomerID = c.ParentCustomerID
LEFT JOIN Countries co ON co.Alpha2Code = c.Country
LEFT JOIN Countries pco ON pco.Alpha2Code = p.Country
LEFT JOIN Suppliers s ON s.SupplierID = c.SupplierID
LEFT JOIN Languages l ON l.LanguageID = c.DefaultLanguageID
LEFT JOIN Currencies cur ON cur.CurrencyID = c.DefaultCurrencyID
LEFT JOIN Translations hc ON hc.ObjectType = 'Categories' AND hc.PropertyName = 'CategoryName' AND hc.ObjectID = c.HomePageCategoryID
  AND hc.LanguageID = c.DefaultLanguageID //

-- Saves the one row of a CustomerTableParameter: a new customer when its CustomerID is empty, else the changes of that customer.
CREATE PROCEDURE SaveCustomerRow(IN CustomerTableParameter LONGTEXT)
BEGIN
  INSERT INTO Customers (
    CustomerID, Name, CompanyName, ParentCustomerID, SupplierID, Address,
    City, ZipCode, Country, VAT, LayoutColor, FontColor,
    FontType, ImageName, BackgroundImage, SapID, LinkFacebook, LinkInstagram,
    LinkTwitter, isDeleted, ShowFixedPrices, ShowProductUnits, AllowOrderSample, PasswordProtected,
    LN31ID, ContactPerson, ContactNumber, ContactEmail, RegistrationNumber, BankName,
    AccountNumber, IFSC, SwiftNumber, IbanNumber, LinkGoogleplus, LinkLinkedin,
    isPrivate, DomainName, isWebShopActive, DefaultLanguageID, DefaultCurrencyID, HomePageCategoryID,
    FirstSubcategoryRule, isSocialMediaSharingEnabled, ShowPricesIncludingVAT, ShowSupplierRating, ShowAdvancedSearchBranding, PaymentTermsNumberOfDays,
    DefaultInvoiceType, PDPNoBrandingConfirmation, OrderConfirmationOnlyForISPs, EnableProductRoles, ShowAdvancedSearchColors, ShowAdvancedSearchPrices,
    ShowSortByFilter, ShowFiltersOnHomePage, RequireUsersApproval, UseChildCurrencyWhenPossible, ShowJoinOrdersOnHomePage, UseManualIdWhenSortingByNewestOldest,
    ShowAllProductsInSortByFilter, EnableProductTags, ShowCategoriesOnHomePage, ShopDetailsName, EnableCookiePolicy, ChangeDeliveryDateText,
    TreatDeliveryWeeksAsDaysForISPs, EnableNewsletterSignupLink, IsSendEmailCheckedByDefault, IsOpenBook, SalesEmail, SupportEmail,
    SalesLinkEmail, Website, OrderNotificationAlarmWeeks, FavIcon, CustomerUpdateDate)
  SELECT
    j.CustomerID, j.Name, j.CompanyName, j.ParentCustomerID,
    j.SupplierID, j.Address, j.City, j.ZipCode,
    j.Country, j.VAT, j.LayoutColor, j.FontColor,
    j.FontType, j.ImageName, j.BackgroundImage, j.SapID,
    j.LinkFacebook, j.LinkInstagram, j.LinkTwitter, IFNULL(JsonBit(j.isDeleted), 0),
    IFNULL(JsonBit(j.ShowFixedPrices), 0), IFNULL(JsonBit(j.ShowProductUnits), 0), IFNULL(JsonBit(j.AllowOrderSample), 0), IFNULL(JsonBit(j.PasswordProtected), 0),
    j.LN31ID, j.ContactPerson, j.ContactNumber, j.ContactEmail,
    j.RegistrationNumber, j.BankName, j.AccountNumber, j.IFSC,
    j.SwiftNumber, j.IbanNumber, j.LinkGoogleplus, j.LinkLinkedin,
    j.isPrivate, j.DomainName, IFNULL(JsonBit(j.isWebShopActive), 0), IFNULL(j.DefaultLanguageID, 0),
    IFNULL(j.DefaultCurrencyID, 0), j.HomePageCategoryID, IFNULL(JsonBit(j.FirstSubcategoryRule), 0), IFNULL(JsonBit(j.isSocialMediaSharingEnabled), 0),
    IFNULL(JsonBit(j.ShowPricesIncludingVAT), 0), IFNULL(JsonBit(j.ShowSupplierRating), 0), IFNULL(JsonBit(j.ShowAdvancedSearchBranding), 0), IFNULL(j.PaymentTermsNumberOfDays, 0),
    IFNULL(j.DefaultInvoiceType, 0), IFNULL(JsonBit(j.PDPNoBrandingConfirmation), 0), IFNULL(JsonBit(j.OrderConfirmationOnlyForISPs), 0), IFNULL(JsonBit(j.EnableProductRoles), 0),
    IFNULL(JsonBit(j.ShowAdvancedSearchColors), 0), IFNULL(JsonBit(j.ShowAdvancedSearchPrices), 0), IFNULL(JsonBit(j.ShowSortByFilter), 0), IFNULL(JsonBit(j.ShowFiltersOnHomePage), 0),
    IFNULL(JsonBit(j.RequireUsersApproval), 0), IFNULL(JsonBit(j.UseChildCurrencyWhenPossible), 0), IFNULL(JsonBit(j.ShowJoinOrdersOnHomePage), 0), IFNULL(JsonBit(j.UseManualIdWhenSortingByNewestOldest), 0),
    IFNULL(JsonBit(j.ShowAllProductsInSortByFilter), 0), IFNULL(JsonBit(j.EnableProductTags), 0), IFNULL(JsonBit(j.ShowCategoriesOnHomePage), 0), j.ShopDetailsName,
    IFNULL(JsonBit(j.EnableCookiePolicy), 0), IFNULL(JsonBit(j.ChangeDeliveryDateText), 0), IFNULL(JsonBit(j.TreatDeliveryWeeksAsDaysForISPs), 0), IFNULL(JsonBit(j.EnableNewsletterSignupLink), 0),
    IFNULL(JsonBit(j.IsSendEmailCheckedByDefault), 0), IFNULL(JsonBit(j.IsOpenBook), 0), j.SalesEmail, j.SupportEmail,
    j.SalesLinkEmail, j.Website, j.OrderNotificationAlarmWeeks, j.FavIcon, NOW()
  FROM JSON_TABLE(CustomerTableParameter, '$[*]' COLUMNS(
    CustomerID INT PATH '$.CustomerID', Name VARCHAR(1000) PATH '$.Name', CompanyName VARCHAR(1000) PATH '$.CompanyName',
    ParentCustomerID INT PATH '$.ParentCustomerID', SupplierID INT PATH '$.SupplierID', Address VARCHAR(1000) PATH '$.Address',
    City VARCHAR(1000) PATH '$.City', ZipCode VARCHAR(1000) PATH '$.ZipCode', Country VARCHAR(1000) PATH '$.Country',
    VAT VARCHAR(1000) PATH '$.VAT', LayoutColor VARCHAR(1000) PATH '$.LayoutColor', FontColor VARCHAR(1000) PATH '$.FontColor',
    FontType VARCHAR(1000) PATH '$.FontType', ImageName VARCHAR(1000) PATH '$.ImageName', BackgroundImage VARCHAR(1000) PATH '$.BackgroundImage',
    SapID VARCHAR(1000) PATH '$.SapID', LinkFacebook VARCHAR(1000) PATH '$.LinkFacebook', LinkInstagram VARCHAR(1000) PATH '$.LinkInstagram',
    LinkTwitter VARCHAR(1000) PATH '$.LinkTwitter', isDeleted VARCHAR(10) PATH '$.isDeleted', ShowFixedPrices VARCHAR(10) PATH '$.ShowFixedPrices',
    ShowProductUnits VARCHAR(10) PATH '$.ShowProductUnits', AllowOrderSample VARCHAR(10) PATH '$.AllowOrderSample', PasswordProtected VARCHAR(10) PATH '$.PasswordProtected',
    LN31ID VARCHAR(1000) PATH '$.LN31ID', ContactPerson VARCHAR(1000) PATH '$.ContactPerson', ContactNumber VARCHAR(1000) PATH '$.ContactNumber',
    ContactEmail VARCHAR(1000) PATH '$.ContactEmail', RegistrationNumber VARCHAR(1000) PATH '$.RegistrationNumber', BankName VARCHAR(1000) PATH '$.BankName',
    AccountNumber VARCHAR(1000) PATH '$.AccountNumber', IFSC VARCHAR(1000) PATH '$.IFSC', SwiftNumber VARCHAR(1000) PATH '$.SwiftNumber',
    IbanNumber VARCHAR(1000) PATH '$.IbanNumber', LinkGoogleplus VARCHAR(1000) PATH '$.LinkGoogleplus', LinkLinkedin VARCHAR(1000) PATH '$.LinkLinkedin',
    isPrivate VARCHAR(1000) PATH '$.isPrivate', DomainName VARCHAR(1000) PATH '$.DomainName', isWebShopActive VARCHAR(10) PATH '$.isWebShopActive',
    DefaultLanguageID INT PATH '$.DefaultLanguageID', DefaultCurrencyID INT PATH '$.DefaultCurrencyID', HomePageCategoryID INT PATH '$.HomePageCategoryID',
    FirstSubcategoryRule VARCHAR(10) PATH '$.FirstSubcategoryRule', isSocialMediaSharingEnabled VARCHAR(10) PATH '$.isSocialMediaSharingEnabled', ShowPricesIncludingVAT VARCHAR(10) PATH '$.ShowPricesIncludingVAT',
    ShowSupplierRating VARCHAR(10) PATH '$.ShowSupplierRating', ShowAdvancedSearchBranding VARCHAR(10) PATH '$.ShowAdvancedSearchBranding', PaymentTermsNumberOfDays INT PATH '$.PaymentTermsNumberOfDays',
    DefaultInvoiceType INT PATH '$.DefaultInvoiceType', PDPNoBrandingConfirmation VARCHAR(10) PATH '$.PDPNoBrandingConfirmation', OrderConfirmationOnlyForISPs VARCHAR(10) PATH '$.OrderConfirmationOnlyForISPs',
    EnableProductRoles VARCHAR(10) PATH '$.EnableProductRoles', ShowAdvancedSearchColors VARCHAR(10) PATH '$.ShowAdvancedSearchColors', ShowAdvancedSearchPrices VARCHAR(10) PATH '$.ShowAdvancedSearchPrices',
    ShowSortByFilter VARCHAR(10) PATH '$.ShowSortByFilter', ShowFiltersOnHomePage VARCHAR(10) PATH '$.ShowFiltersOnHomePage', RequireUsersApproval VARCHAR(10) PATH '$.RequireUsersApproval',
    UseChildCurrencyWhenPossible VARCHAR(10) PATH '$.UseChildCurrencyWhenPossible', ShowJoinOrdersOnHomePage VARCHAR(10) PATH '$.ShowJoinOrdersOnHomePage', UseManualIdWhenSortingByNewestOldest VARCHAR(10) PATH '$.UseManualIdWhenSortingByNewestOldest',
    ShowAllProductsInSortByFilter VARCHAR(10) PATH '$.ShowAllProductsInSortByFilter', EnableProductTags VARCHAR(10) PATH '$.EnableProductTags', ShowCategoriesOnHomePage VARCHAR(10) PATH '$.ShowCategoriesOnHomePage',
    ShopDetailsName VARCHAR(1000) PATH '$.ShopDetailsName', EnableCookiePolicy VARCHAR(10) PATH '$.EnableCookiePolicy', ChangeDeliveryDateText VARCHAR(10) PATH '$.ChangeDeliveryDateText',
    TreatDeliveryWeeksAsDaysForISPs VARCHAR(10) PATH '$.TreatDeliveryWeeksAsDaysForISPs', EnableNewsletterSignupLink VARCHAR(10) PATH '$.EnableNewsletterSignupLink', IsSendEmailCheckedByDefault VARCHAR(10) PATH '$.IsSendEmailCheckedByDefault',
    IsOpenBook VARCHAR(10) PATH '$.IsOpenBook', SalesEmail VARCHAR(1000) PATH '$.SalesEmail', SupportEmail VARCHAR(1000) PATH '$.SupportEmail',
    SalesLinkEmail VARCHAR(1000) PATH '$.SalesLinkEmail', Website VARCHAR(1000) PATH '$.Website', OrderNotificationAlarmWeeks INT PATH '$.OrderNotificationAlarmWeeks',
    FavIcon VARCHAR(1000) PATH '$.FavIcon')) j
  ON DUPLICATE KEY UPDATE
    Name = VALUES(Name), CompanyName = VALUES(CompanyName), ParentCustomerID = VALUES(ParentCustomerID), SupplierID = VALUES(SupplierID),
    Address = VALUES(Address), City = VALUES(City), ZipCode = VALUES(ZipCode), Country = VALUES(Country),
    VAT = VALUES(VAT), LayoutColor = VALUES(LayoutColor), FontColor = VALUES(FontColor), FontType = VALUES(FontType),
    ImageName = VALUES(ImageName), BackgroundImage = VALUES(BackgroundImage), SapID = VALUES(SapID), LinkFacebook = VALUES(LinkFacebook),
    LinkInstagram = VALUES(LinkInstagram), LinkTwitter = VALUES(LinkTwitter), isDeleted = VALUES(isDeleted), ShowFixedPrices = VALUES(ShowFixedPrices),
    ShowProductUnits = VALUES(ShowProductUnits), AllowOrderSample = VALUES(AllowOrderSample), PasswordProtected = VALUES(PasswordProtected), LN31ID = VALUES(LN31ID),
    ContactPerson = VALUES(ContactPerson), ContactNumber = VALUES(ContactNumber), ContactEmail = VALUES(ContactEmail), RegistrationNumber = VALUES(RegistrationNumber),
    BankName = VALUES(BankName), AccountNumber = VALUES(AccountNumber), IFSC = VALUES(IFSC), SwiftNumber = VALUES(SwiftNumber),
    IbanNumber = VALUES(IbanNumber), LinkGoogleplus = VALUES(LinkGoogleplus), LinkLinkedin = VALUES(LinkLinkedin), isPrivate = VALUES(isPrivate),
    DomainName = VALUES(DomainName), isWebShopActive = VALUES(isWebShopActive), DefaultLanguageID = VALUES(DefaultLanguageID), DefaultCurrencyID = VALUES(DefaultCurrencyID),
    HomePageCategoryID = VALUES(HomePageCategoryID), FirstSubcategoryRule = VALUES(FirstSubcategoryRule), isSocialMediaSharingEnabled = VALUES(isSocialMediaSharingEnabled), ShowPricesIncludingVAT = VALUES(ShowPricesIncludingVAT),
    ShowSupplierRating = VALUES(ShowSupplierRating), ShowAdvancedSearchBranding = VALUES(ShowAdvancedSearchBranding), PaymentTermsNumberOfDays = VALUES(PaymentTermsNumberOfDays), DefaultInvoiceType = VALUES(DefaultInvoiceType),
    PDPNoBrandingConfirmation = VALUES(PDPNoBrandingConfirmation), OrderConfirmationOnlyForISPs = VALUES(OrderConfirmationOnlyForISPs), EnableProductRoles = VALUES(EnableProductRoles), ShowAdvancedSearchColors = VALUES(ShowAdvancedSearchColors),
    ShowAdvancedSearchPrices = VALUES(ShowAdvancedSearchPrices), ShowSortByFilter = VALUES(ShowSortByFilter), ShowFiltersOnHomePage = VALUES(ShowFiltersOnHomePage), RequireUsersApproval = VALUES(RequireUsersApproval),
    UseChildCurrencyWhenPossible = VALUES(UseChildCurrencyWhenPossible), ShowJoinOrdersOnHomePage = VALUES(ShowJoinOrdersOnHomePage), UseManualIdWhenSortingByNewestOldest = VALUES(UseManualIdWhenSortingByNewestOldest), ShowAllProductsInSortByFilter = VALUES(ShowAllProductsInSortByFilter),
    EnableProductTags = VALUES(EnableProductTags), ShowCategoriesOnHomePage = VALUES(ShowCategoriesOnHomePage), ShopDetailsName = VALUES(ShopDetailsName), EnableCookiePolicy = VALUES(EnableCookiePolicy),
    ChangeDeliveryDateText = VALUES(ChangeDeliveryDateText), TreatDeliveryWeeksAsDaysForISPs = VALUES(TreatDeliveryWeeksAsDaysForISPs), EnableNewsletterSignupLink = VALUES(EnableNewsletterSignupLink), IsSendEmailCheckedByDefault = VALUES(IsSendEmailCheckedByDefault),
    IsOpenBook = VALUES(IsOpenBook), SalesEmail = VALUES(SalesEmail), SupportEmail = VALUES(SupportEmail), SalesLinkEmail = VALUES(SalesLinkEmail),
    Website = VALUES(Website), OrderNotificationAlarmWeeks = VALUES(OrderNotificationAlarmWeeks), FavIcon = VALUES(FavIcon), CustomerUpdateDate = NOW();
END //

-- The result sets of a customer's parts, for the customers in tmpCustomerIDs, in the order GetCustomer and GetCustomers map them.
CREATE PROCEDURE GetCustomerParts(IN LanguageCode VARCHAR(10), IN WithUsersAndTags BOOLEAN)
BEGIN
  SELECT t.CustomerID, t.ThemeID, t.Name, t.Main, t.Lable, t.Alert, t.ButtonHover
  FROM CustomerThemes t WHERE t.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  SELECT cl.CustomerID, cl.LanguageID, cl.Position, cl.IsDefault
  FROM Customers_Languages cl WHERE cl.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x) ORDER BY cl.Position;
  SELECT cc.CustomerID, cc.CurrencyID, cc.Position, cc.IsDefault
  FROM Customers_Currencies cc WHERE cc.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x) ORDER BY cc.Position;
  SELECT tr.TranslationID, tr.LanguageID, l.Code AS LanguageCode, tr.ObjectID, tr.ObjectType, tr.PropertyName, tr.PropertyValue
  FROM Translations tr JOIN Languages l ON l.LanguageID = tr.LanguageID
  WHERE tr.ObjectType = 'Customers' AND tr.ObjectID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  SELECT s.SupplierID, s.Name FROM Suppliers s
  WHERE s.SupplierID IN (SELECT c.SupplierID FROM Customers c WHERE c.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x));
  SELECT cpt.CustomerID, cpt.PaymentTypeID, t.Name AS PaymentTypeName
  FROM Customers_PaymentTypes cpt
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN PaymentTypeTranslations t ON t.PaymentTypeID = cpt.PaymentTypeID AND t.LanguageID = l.LanguageID
  WHERE cpt.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  SELECT ch.ParentCustomerID AS CustomerID, ch.CustomerID AS ChildCustomerID, ch.Name AS ChildCustomerName
  FROM Customers ch WHERE ch.isDeleted = 0 AND ch.ParentCustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  IF WithUsersAndTags THEN
    SELECT u.* FROM Users u JOIN UsersInRoles ur ON ur.UserID = u.UserID JOIN Roles r ON r.RoleID = ur.RoleID
    WHERE r.Code = 'Webshop_Manager' AND u.isDeleted = 0 AND u.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
    SELECT g.CustomerID, g.ProductTagsGroupID, ProductAttributeName('ProductTagsGroups', g.ProductTagsGroupID, 'ProductTagsGroupName', LanguageCode) AS ProductTagsGroupName
    FROM ProductTagsGroups g WHERE g.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
    SELECT t.ProductTagsGroupID, t.ProductTagID, ProductAttributeName('ProductTags', t.ProductTagID, 'ProductTagName', LanguageCode) AS ProductTagName
    FROM ProductTags t JOIN ProductTagsGroups g ON g.ProductTagsGroupID = t.ProductTagsGroupID
    WHERE g.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
    SELECT t.ProductTagsGroupID, pt.ProductTagID, pt.ProductID
    FROM Products_ProductTags pt JOIN ProductTags t ON t.ProductTagID = pt.ProductTagID JOIN ProductTagsGroups g ON g.ProductTagsGroupID = t.ProductTagsGroupID
    WHERE g.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  END IF;
  SELECT csm.CustomerID, csm.SocialMediaID, sm.Name, sm.ShortCode
  FROM Customers_SocialMedias csm LEFT JOIN SocialMedias sm ON sm.SocialMediaID = csm.SocialMediaID
  WHERE csm.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
  SELECT ug.CustomerID, ug.LanguageID, l.Code AS LangageCode, ug.FileName
  FROM CustomerUserGuides ug LEFT JOIN Languages l ON l.LanguageID = ug.LanguageID
  WHERE ug.CustomerID IN (SELECT x.CustomerID FROM tmpCustomerIDs x);
END //

CREATE PROCEDURE GetCustomers(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN Deleted BOOLEAN, IN ParentCustomerID INT,
  IN ReturnParentCustomer BOOLEAN, IN CustomerID INT, IN OrderByName BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE skip INT DEFAULT (PageIndex - 1) * PageSize;
  DROP TEMPORARY TABLE IF EXISTS tmpCustomerIDs;
  CREATE TEMPORARY TABLE tmpCustomerIDs (CustomerID INT PRIMARY KEY, TotalItemsCount INT, RowNo INT);
  INSERT INTO tmpCustomerIDs
  SELECT c.CustomerID, COUNT(*) OVER (), ROW_NUMBER() OVER (ORDER BY CASE WHEN IFNULL(OrderByName, 0) = 1 THEN c.Name END, c.CustomerID)
  FROM Customers c
  WHERE (IFNULL(Deleted, 0) = 1 OR c.isDeleted = 0)
    AND (CustomerID IS NULL OR c.CustomerID = CustomerID)
    AND (ParentCustomerID IS NULL OR c.ParentCustomerID = ParentCustomerID OR (IFNULL(ReturnParentCustomer, 0) = 1 AND c.CustomerID = ParentCustomerID))
  ORDER BY 3
  LIMIT skip, PageSize;

  SELECT d.*, x.TotalItemsCount, (SELECT COUNT(*) FROM Claims cl WHERE cl.CustomerID = d.CustomerID AND cl.isDeleted = 0) AS TotalClaimsCount,
         (SELECT COUNT(*) FROM Orders o WHERE o.CustomerID = d.CustomerID) AS TotalOrdersCount
  FROM CustomerDetails d JOIN tmpCustomerIDs x ON x.CustomerID = d.CustomerID
  ORDER BY x.RowNo;
  CALL GetCustomerParts(LanguageCode, FALSE);
  DROP TEMPORARY TABLE tmpCustomerIDs;
END //

CREATE PROCEDURE GetCustomer(IN CustomerID INT, IN LanguageCode VARCHAR(10), IN Deleted BOOLEAN, IN DomainName VARCHAR(255),
  IN UserLanguageCode VARCHAR(10), IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpCustomerIDs;
  CREATE TEMPORARY TABLE tmpCustomerIDs (CustomerID INT PRIMARY KEY);
  INSERT INTO tmpCustomerIDs
  SELECT c.CustomerID FROM Customers c
  WHERE (c.CustomerID = CustomerID OR (IFNULL(CustomerID, 0) = 0 AND c.DomainName = DomainName))
    AND (IFNULL(Deleted, 0) = 1 OR c.isDeleted = 0)
  LIMIT 1;

  SELECT d.* FROM CustomerDetails d JOIN tmpCustomerIDs x ON x.CustomerID = d.CustomerID;
  -- the parts' names in the signed-in user's language: the one asked, else the user's own, else the shop's
  CALL GetCustomerParts(COALESCE(UserLanguageCode, (SELECT l.Code FROM Users u JOIN Languages l ON l.LanguageID = u.LanguageID WHERE u.UserID = UserID), LanguageCode), TRUE);
  DROP TEMPORARY TABLE tmpCustomerIDs;
END //

-- Saves the parts of customer cid sent in table-valued parameters: rows whose Action is insert, update or delete.
CREATE PROCEDURE SaveCustomerParts(IN cid INT, IN Themes LONGTEXT, IN PaymentTypes LONGTEXT, IN Languages LONGTEXT, IN Currencies LONGTEXT,
  IN UserGuides LONGTEXT, IN Translations LONGTEXT, IN SocialMedias LONGTEXT)
BEGIN
  IF Themes IS NOT NULL THEN
    DELETE FROM CustomerThemes WHERE CustomerThemes.CustomerID = cid;
    INSERT INTO CustomerThemes (CustomerID, Name, Main, Lable, Alert, ButtonHover)
    SELECT cid, j.Name, j.Main, j.Lable, j.Alert, j.ButtonHover FROM JSON_TABLE(Themes, '$[*]' COLUMNS(Name VARCHAR(100) PATH '$.Name',
      Main VARCHAR(50) PATH '$.Main', Lable VARCHAR(50) PATH '$.Lable', Alert VARCHAR(50) PATH '$.Alert', ButtonHover VARCHAR(50) PATH '$.ButtonHover')) j;
  END IF;
  IF PaymentTypes IS NOT NULL THEN
    DELETE cpt FROM Customers_PaymentTypes cpt JOIN JSON_TABLE(PaymentTypes, '$[*]' COLUMNS(PaymentTypeID INT PATH '$.PaymentTypeID', Action VARCHAR(20) PATH '$.Action')) j
      ON j.PaymentTypeID = cpt.PaymentTypeID WHERE cpt.CustomerID = cid AND j.Action = 'delete';
    INSERT IGNORE INTO Customers_PaymentTypes (CustomerID, PaymentTypeID)
    SELECT cid, j.PaymentTypeID FROM JSON_TABLE(PaymentTypes, '$[*]' COLUMNS(PaymentTypeID INT PATH '$.PaymentTypeID', Action VARCHAR(20) PATH '$.Action')) j
    WHERE j.Action = 'insert';
  END IF;
  IF Languages IS NOT NULL THEN
    DELETE cl FROM Customers_Languages cl JOIN JSON_TABLE(Languages, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', Action VARCHAR(20) PATH '$.Action')) j
      ON j.LanguageID = cl.LanguageID WHERE cl.CustomerID = cid AND j.Action = 'delete';
    INSERT INTO Customers_Languages (CustomerID, LanguageID, Position)
    SELECT cid, j.LanguageID, IFNULL(j.Position, 0) FROM JSON_TABLE(Languages, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', Position INT PATH '$.Position',
      Action VARCHAR(20) PATH '$.Action')) j
    WHERE j.Action IN ('insert', 'update')
    ON DUPLICATE KEY UPDATE Position = VALUES(Position);
  END IF;
  UPDATE Customers_Languages cl JOIN Customers c ON c.CustomerID = cl.CustomerID SET cl.IsDefault = (cl.LanguageID = c.DefaultLanguageID) WHERE c.CustomerID = cid;
  IF Currencies IS NOT NULL THEN
    DELETE cc FROM Customers_Currencies cc JOIN JSON_TABLE(Currencies, '$[*]' COLUMNS(CurrencyID INT PATH '$.CurrencyID', Action VARCHAR(20) PATH '$.Action')) j
      ON j.CurrencyID = cc.CurrencyID WHERE cc.CustomerID = cid AND j.Action = 'delete';
    INSERT INTO Customers_Currencies (CustomerID, CurrencyID, Position)
    SELECT cid, j.CurrencyID, IFNULL(j.Position, 0) FROM JSON_TABLE(Currencies, '$[*]' COLUMNS(CurrencyID INT PATH '$.CurrencyID', Position INT PATH '$.Position',
      Action VARCHAR(20) PATH '$.Action')) j
    WHERE j.Action IN ('insert', 'update')
    ON DUPLICATE KEY UPDATE Position = VALUES(Position);
  END IF;
  UPDATE Customers_Currencies cc JOIN Customers c ON c.CustomerID = cc.CustomerID SET cc.IsDefault = (cc.CurrencyID = c.DefaultCurrencyID) WHERE c.CustomerID = cid;
  IF UserGuides IS NOT NULL THEN
    DELETE ug FROM CustomerUserGuides ug JOIN JSON_TABLE(UserGuides, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', Action VARCHAR(20) PATH '$.Action')) j
      ON j.LanguageID = ug.LanguageID WHERE ug.CustomerID = cid AND j.Action = 'delete';
    INSERT INTO CustomerUserGuides (CustomerID, LanguageID, FileName)
    SELECT cid, j.LanguageID, j.FileName FROM JSON_TABLE(UserGuides, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', FileName VARCHAR(255) PATH '$.FileName',
      Action VARCHAR(20) PATH '$.Action')) j
    WHERE j.Action IN ('insert', 'update')
    ON DUPLICATE KEY UPDATE FileName = VALUES(FileName);
  END IF;
  IF Translations IS NOT NULL THEN
    DELETE tr FROM Translations tr JOIN JSON_TABLE(Translations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID',
      PropertyName VARCHAR(100) PATH '$.PropertyName')) j
      ON j.LanguageID = tr.LanguageID AND j.PropertyName = tr.PropertyName WHERE tr.ObjectType = 'Customers' AND tr.ObjectID = cid;
    INSERT INTO Translations (ObjectID, ObjectType, LanguageID, PropertyName, PropertyValue)
    SELECT cid, 'Customers', IFNULL(j.LanguageID, l.LanguageID), j.PropertyName, j.PropertyValue
    FROM JSON_TABLE(Translations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
      PropertyName VARCHAR(100) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', Action VARCHAR(20) PATH '$.Action')) j
    LEFT JOIN Languages l ON l.Code = j.LanguageCode
    WHERE j.Action IN ('insert', 'update');
  END IF;
  IF SocialMedias IS NOT NULL THEN
    DELETE FROM Customers_SocialMedias WHERE Customers_SocialMedias.CustomerID = cid;
    INSERT IGNORE INTO Customers_SocialMedias (CustomerID, SocialMediaID)
    SELECT cid, j.SocialMediaID FROM JSON_TABLE(SocialMedias, '$[*]' COLUMNS(SocialMediaID INT PATH '$.SocialMediaID')) j;
  END IF;
END //

CREATE PROCEDURE CreateCustomer(IN CustomerTableParameter LONGTEXT, IN CustomersThemeTypesTableParameter LONGTEXT, IN CustomersPaymentTypesTableParameter LONGTEXT,
  IN CustomersLanguagesTableParameter LONGTEXT, IN CustomersCurrenciesTableParameter LONGTEXT, IN CustomersUserGuidesTableParameter LONGTEXT,
  IN TranslationsTableParameter LONGTEXT, IN CustomerSocialMediaTableParameter LONGTEXT, OUT CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL SaveCustomerRow(CustomerTableParameter);
  SET CustomerID = LAST_INSERT_ID();
  CALL SaveCustomerParts(CustomerID, CustomersThemeTypesTableParameter, CustomersPaymentTypesTableParameter, CustomersLanguagesTableParameter,
    CustomersCurrenciesTableParameter, CustomersUserGuidesTableParameter, TranslationsTableParameter, CustomerSocialMediaTableParameter);
END //

CREATE PROCEDURE UpdateCustomer(IN CustomerTableParameter LONGTEXT, IN CustomersThemeTypesTableParameter LONGTEXT, IN CustomersPaymentTypesTableParameter LONGTEXT,
  IN CustomersLanguagesTableParameter LONGTEXT, IN CustomersCurrenciesTableParameter LONGTEXT, IN CustomersUserGuidesTableParameter LONGTEXT,
  IN TranslationsTableParameter LONGTEXT, IN CustomerSocialMediaTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE cid INT DEFAULT JSON_VALUE(CustomerTableParameter, '$[0].CustomerID');
  IF EXISTS (SELECT 1 FROM Customers c WHERE c.CustomerID = cid) THEN
    CALL SaveCustomerRow(CustomerTableParameter);
    CALL SaveCustomerParts(cid, CustomersThemeTypesTableParameter, CustomersPaymentTypesTableParameter, CustomersLanguagesTableParameter,
      CustomersCurrenciesTableParameter, CustomersUserGuidesTableParameter, TranslationsTableParameter, CustomerSocialMediaTableParameter);
  END IF;
END //

-- 1: deleted (marked isDeleted); 0: no such customer.
CREATE PROCEDURE DeleteCustomer(IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Customers c SET c.isDeleted = 1 WHERE c.CustomerID = CustomerID AND c.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

CREATE PROCEDURE UpdateCustomerSupplier(IN CustomerID INT, IN SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Customers c SET c.SupplierID = SupplierID WHERE c.CustomerID = CustomerID;
END //

CREATE PROCEDURE GetCustomersList(IN ParentCustomerID INT, IN ReturnParentCustomer BOOLEAN, IN UserSupplierID INT, IN UserUndersupplierID INT,
  IN IsFrontOrderbyname BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CustomerID, c.Name, c.CompanyName, c.DomainName, c.ParentCustomerID, c.ImageName AS ImageURL
  FROM Customers c
  WHERE c.isDeleted = 0
    AND (ParentCustomerID IS NULL OR c.ParentCustomerID = ParentCustomerID OR (IFNULL(ReturnParentCustomer, 0) = 1 AND c.CustomerID = ParentCustomerID))
    AND (UserSupplierID IS NULL OR c.SupplierID = UserSupplierID)
    AND (UserUndersupplierID IS NULL OR c.CustomerID IN (SELECT u.CustomerID FROM Undersuppliers u WHERE u.UndersupplierID = UserUndersupplierID))
  ORDER BY CASE WHEN IFNULL(IsFrontOrderbyname, 0) = 1 THEN c.Name END, c.CustomerID;
END //

CREATE PROCEDURE UpdateWebshopDropdownStatus(IN CustomerID INT, IN Status BOOLEAN, IN UpdateDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Customers c SET c.IsWebshopEnableStatus = IFNULL(Status, 0), c.CustomerUpdateDate = IFNULL(UpdateDate, NOW()) WHERE c.CustomerID = CustomerID;
END //

CREATE PROCEDURE UpdateOpenBookStatus(IN CustomerID INT, IN Status BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Customers c SET c.IsOpenBook = IFNULL(Status, 0) WHERE c.CustomerID = CustomerID;
END //

CREATE PROCEDURE UpdateWebshopStatus(IN CustomerID INT, IN Status BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Customers c SET c.isWebShopActive = IFNULL(Status, 0) WHERE c.CustomerID = CustomerID;
END //

CREATE PROCEDURE GetBankDetails(IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.BankName, c.AccountNumber, c.SwiftNumber, c.IbanNumber AS IBANNumber FROM Customers c WHERE c.CustomerID = CustomerID;
END //

-- ---- Reward points ----

-- A user's points: the initial ones plus those credited, less those spent (Rewards).
CREATE FUNCTION UserRewardPoints(pUserID INT) RETURNS DECIMAL(18,4) READS SQL DATA
BEGIN
  RETURN (SELECT IFNULL(u.RewardPoints, 0) FROM Users u WHERE u.UserID = pUserID)
       + (SELECT IFNULL(SUM(IF(r.IsPointAdd, r.RewardPoints, -r.RewardPoints)), 0) FROM Rewards r WHERE r.UserId = pUserID AND r.IsActive = 1);
END //

-- 2: credited; 1: that campaign was already credited to the user; 0: no such user.
CREATE PROCEDURE CreditRewards(IN UserId INT, IN RewardPoints DECIMAL(18,4), IN CampaignId INT, IN ExpairyDate VARCHAR(50), IN Active BOOLEAN,
  IN `Desc` VARCHAR(1000), IN Action VARCHAR(50), IN IsPointAdd BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Users u WHERE u.UserID = UserId) THEN
    SELECT 0;
  ELSEIF IFNULL(CampaignId, 0) <> 0 AND EXISTS (SELECT 1 FROM Rewards r WHERE r.UserId = UserId AND r.CampaignId = CampaignId) THEN
    SELECT 1;
  ELSE
    INSERT INTO Rewards (UserId, CampaignId, RewardPoints, ExpiryDate, IsActive, Description, Action, IsPointAdd)
    VALUES (UserId, IFNULL(CampaignId, 0), IFNULL(RewardPoints, 0), NULLIF(ExpairyDate, ''), IFNULL(Active, 1), `Desc`, Action, IFNULL(IsPointAdd, 1));
    SELECT 2;
  END IF;
END //

CREATE PROCEDURE GetRewardCreditHistory(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.CreatedDate AS CreatedOn, r.RewardPoints, IF(r.IsActive, 'Active', 'Inactive') AS Status
  FROM Rewards r WHERE r.UserId = UserId AND r.IsPointAdd = 1 ORDER BY r.RewardId;
END //

CREATE PROCEDURE GetRewardPointUsage(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.RewardPoints AS UsedPoint, o.OrderIdManual, IFNULL(pn.PropertyValue, r.Description) AS PropertyValue, oi.Quantity,
         u.Username, u.CompanyName, o.OrderID
  FROM Rewards r JOIN Users u ON u.UserID = r.UserId
  LEFT JOIN OrderItems oi ON oi.OrderItemID = r.OrderItemID
  LEFT JOIN Orders o ON o.OrderID = oi.OrderID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName' AND pn.LanguageID = u.LanguageID
  WHERE r.UserId = UserId AND r.IsPointAdd = 0
  ORDER BY r.RewardId;
END //

CREATE PROCEDURE GetRewardStatement(IN UserId INT, IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE skip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1);
  DECLARE take INT DEFAULT IFNULL(PageSize, 1);
  SELECT r.CreatedDate AS CreatedOn, r.Description, IF(r.IsPointAdd = 1, r.RewardPoints, NULL) AS Credit, IF(r.IsPointAdd = 0, r.RewardPoints, NULL) AS Debit,
         COUNT(*) OVER () AS TotalItemsCount
  FROM Rewards r WHERE r.UserId = UserId
  ORDER BY r.RewardId
  LIMIT skip, take;
END //

CREATE PROCEDURE GetCampaign(OUT RETURN_VALUE INT)
BEGIN
  SELECT cmp.CampaignId, cmp.CampaignName FROM Campaigns cmp ORDER BY cmp.CampaignId;
END //

CREATE PROCEDURE GetRewardPoints(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT u.UserID, UserRewardPoints(u.UserID) AS RewardPoints FROM Users u WHERE u.UserID = UserId;
END //

-- Imports NumOfUsers new users into the default customer, role, language and currency (their user names made up, TestData marking them
-- as test users); with OnlySendEmails imports nothing and lists the customer's users who have not signed in yet, as
-- "user name[separator2]mail text" joined by "[separator1]". Answers the outcome as text.
CREATE PROCEDURE ImportUsers(IN DefaultCustomerID INT, IN DefaultRoleID INT, IN DefaultLanguageID INT, IN DefaultCurrencyID INT, IN NumOfUsers INT,
  IN TestData BOOLEAN, IN OnlySendEmails BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE n INT DEFAULT 0;
  IF IFNULL(OnlySendEmails, 0) = 1 THEN
    SELECT IFNULL(GROUP_CONCAT(CONCAT(u.Username, '[separator2]', 'Your user name for the webshop: ', u.Username) SEPARATOR '[separator1]'), '')
    FROM Users u WHERE u.CustomerID = DefaultCustomerID AND u.FirstLogin = 1 AND u.isDeleted = 0;
  ELSE
    WHILE n < IFNULL(NumOfUsers, 0) DO
      INSERT INTO Users (CustomerID, Username, Name, UserGuid, LanguageID, CurrencyID, FirstLogin, UserType, Comment, UserCreatedDate)
      VALUES (DefaultCustomerID, CONCAT(IF(IFNULL(TestData, 0) = 1, 'testuser-', 'user-'), UUID()), 'Imported user', UUID(), DefaultLanguageID, DefaultCurrencyID, 1, 'U',
              IF(IFNULL(TestData, 0) = 1, 'Test data', NULL), NOW());
      INSERT INTO UsersInRoles (UserID, RoleID) SELECT LAST_INSERT_ID(), r.RoleID FROM Roles r WHERE r.RoleID = DefaultRoleID;
      SET n = n + 1;
    END WHILE;
    SELECT CONCAT(n, ' users imported');
  END IF;
END //

-- The webshop set-up menu: for each part of the shop, which of its fields are filled in (a row of 0/1 columns), then the menu item
-- (WebshopMenus) with IsCompleted when all are; the footer's fields are the customer's texts, one row each.
CREATE PROCEDURE GetWebshopMenuDetails(IN CustomerID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: UserID (the menu shows how far the shop is set up, the same for each of its users)
  DECLARE shop, users, payments, currencies, colors, categories, products, languages, footer INT;
  SELECT IFNULL(c.Name, '') > '' AS Name, IFNULL(c.CompanyName, '') > '' AS CompanyName, IFNULL(c.DomainName, '') > '' AS DomainName, IFNULL(c.ImageName, '') > '' AS Logo, IFNULL(c.ContactEmail, '') > '' AS ContactEmail
  FROM Customers c WHERE c.CustomerID = CustomerID;
  SELECT (IFNULL(c.Name, '') > '' AND IFNULL(c.CompanyName, '') > '' AND IFNULL(c.DomainName, '') > '' AND IFNULL(c.ImageName, '') > '' AND IFNULL(c.ContactEmail, '') > '') INTO shop FROM Customers c WHERE c.CustomerID = CustomerID;
  SELECT m.Name, m.URL, IFNULL(shop, 0) AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Shop';

  SET users = EXISTS (SELECT 1 FROM Users u WHERE u.CustomerID = CustomerID AND u.isDeleted = 0);
  SELECT users AS Users;
  SELECT m.Name, m.URL, users AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Users';

  SET payments = EXISTS (SELECT 1 FROM Customers_PaymentTypes cpt WHERE cpt.CustomerID = CustomerID);
  SELECT payments AS PaymentTypes;
  SELECT m.Name, m.URL, payments AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Payment';

  SET currencies = EXISTS (SELECT 1 FROM Customers_Currencies cc WHERE cc.CustomerID = CustomerID AND cc.IsDefault = 1);
  SELECT currencies AS Currencies;
  SELECT m.Name, m.URL, currencies AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Currency';

  SET colors = EXISTS (SELECT 1 FROM CustomerThemes t WHERE t.CustomerID = CustomerID);
  SELECT colors AS Themes;
  SELECT m.Name, m.URL, colors AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'WebshopColor';

  SET categories = EXISTS (SELECT 1 FROM Customers c WHERE c.CustomerID = CustomerID AND c.HomePageCategoryID IS NOT NULL);
  SELECT categories AS HomePageCategory;
  SELECT m.Name, m.URL, categories AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Categories';

  SET products = EXISTS (SELECT 1 FROM Orders o WHERE o.CustomerID = CustomerID);
  SELECT products AS Orders;
  SELECT m.Name, m.URL, products AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Products';

  SET languages = EXISTS (SELECT 1 FROM Customers_Languages cl WHERE cl.CustomerID = CustomerID AND cl.IsDefault = 1);
  SELECT languages AS Languages;
  SELECT m.Name, m.URL, languages AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Languages';

  SELECT tr.PropertyName AS Name, IFNULL(tr.PropertyValue, '') > '' AS IsValid FROM Translations tr WHERE tr.ObjectType = 'Customers' AND tr.ObjectID = CustomerID;
  SET footer = EXISTS (SELECT 1 FROM Translations tr WHERE tr.ObjectType = 'Customers' AND tr.ObjectID = CustomerID AND IFNULL(tr.PropertyValue, '') > '');
  SELECT m.Name, m.URL, footer AS IsCompleted FROM WebshopMenus m WHERE m.Code = 'Footer';
END //

DELIMITER ;
