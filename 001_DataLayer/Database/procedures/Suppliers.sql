-- Procedures of suppliers, undersuppliers, supplier reviews, logistics vendors, warehouses, inquiries and claims.
DELIMITER //

-- Suppliers

CREATE PROCEDURE GetSuppliers(IN PageSize INT, IN PageIndex INT, IN SupplierID INT, IN Name VARCHAR(100), IN CustomerID INT,
  IN ReturnOnlyCustomerSupplier BOOLEAN, IN ForColors BOOLEAN, IN ForSizes BOOLEAN, IN ForLogoPositions BOOLEAN, IN ForLogoAreas BOOLEAN,
  IN CreatedByCustomerID INT, IN LoggedInCustomerID INT, IN IncludeInterfacedSuppliers BOOLEAN, IN IncludeNotMappedSuppliers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT s.SupplierID, s.Name, s.ContactName, s.Email, s.PhoneNumber, s.MobileNumber, s.CurrencyID, s.Address, s.City, s.PostalCode,
    s.Country, s.QualityLevel, s.WebsiteURL, cs.CustomerID, s.IsDeleted, s.ParentSupplierID, s.CreatedByCustomerID, c.Name AS CustomerName,
    IFNULL(LoggedInCustomerID IS NULL OR s.CreatedByCustomerID = LoggedInCustomerID, 0) AS IsEditable,
    (IFNULL(LoggedInCustomerID IS NULL OR s.CreatedByCustomerID = LoggedInCustomerID, 0)
      AND NOT EXISTS (SELECT 1 FROM Products p WHERE p.SupplierID = s.SupplierID)) AS IsDeletable,
    COUNT(*) OVER () AS TotalItemsCount
  FROM Suppliers s
  LEFT JOIN Customers_Suppliers cs ON cs.SupplierID = s.SupplierID AND cs.CustomerID = CustomerID
  LEFT JOIN Customers c ON c.CustomerID = s.CreatedByCustomerID
  WHERE s.IsDeleted = 0
    AND (SupplierID IS NULL OR s.SupplierID = SupplierID)
    AND (Name IS NULL OR s.Name LIKE CONCAT('%', Name, '%'))
    AND (IFNULL(ReturnOnlyCustomerSupplier, 0) = 0 OR cs.CustomerID IS NOT NULL
      OR (IFNULL(IncludeNotMappedSuppliers, 0) = 1 AND NOT EXISTS (SELECT 1 FROM Customers_Suppliers x WHERE x.SupplierID = s.SupplierID)))
    AND (CreatedByCustomerID IS NULL OR s.CreatedByCustomerID = CreatedByCustomerID)
    AND (IFNULL(ForColors, 0) = 0 OR EXISTS (SELECT 1 FROM ProductColors pc WHERE pc.SupplierID = s.SupplierID))
    AND (IFNULL(ForSizes, 0) = 0 OR EXISTS (SELECT 1 FROM ProductSizes ps WHERE ps.SupplierID = s.SupplierID))
    AND (IFNULL(ForLogoPositions, 0) = 0 OR EXISTS (SELECT 1 FROM LogoPositions lp WHERE lp.SupplierID = s.SupplierID))
    AND (IFNULL(ForLogoAreas, 0) = 0 OR EXISTS (SELECT 1 FROM LogoMaxAreas la WHERE la.SupplierID = s.SupplierID))
    AND (IFNULL(IncludeInterfacedSuppliers, 1) = 1 OR NOT EXISTS (SELECT 1 FROM Products p WHERE p.SupplierID = s.SupplierID AND p.isImported = 1))
  ORDER BY s.Name, s.SupplierID
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE GetSuppliersWithEdit(IN PageSize INT, IN PageIndex INT, IN Name VARCHAR(100), IN CustomerID INT, IN LoggedInCustomerID INT,
  IN IncludeChildCustomers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT s.SupplierID, s.Name, s.ContactName, s.Email, s.PhoneNumber, s.MobileNumber, s.CurrencyID, s.Address, s.City, s.PostalCode,
    s.Country, s.QualityLevel, s.WebsiteURL, cs.CustomerID, s.IsDeleted, s.ParentSupplierID, s.CreatedByCustomerID, c.Name AS CustomerName,
    IFNULL(LoggedInCustomerID IS NULL OR s.CreatedByCustomerID = LoggedInCustomerID, 0) AS IsEditable,
    (IFNULL(LoggedInCustomerID IS NULL OR s.CreatedByCustomerID = LoggedInCustomerID, 0)
      AND NOT EXISTS (SELECT 1 FROM Products p WHERE p.SupplierID = s.SupplierID)) AS IsDeletable,
    COUNT(*) OVER () AS TotalItemsCount
  FROM Suppliers s
  LEFT JOIN Customers_Suppliers cs ON cs.SupplierID = s.SupplierID AND cs.CustomerID = CustomerID
  LEFT JOIN Customers c ON c.CustomerID = s.CreatedByCustomerID
  WHERE s.IsDeleted = 0
    AND (Name IS NULL OR s.Name LIKE CONCAT('%', Name, '%'))
    AND (CustomerID IS NULL OR cs.CustomerID IS NOT NULL OR s.CreatedByCustomerID = CustomerID
      OR (IFNULL(IncludeChildCustomers, 0) = 1 AND EXISTS (SELECT 1 FROM Customers ch WHERE ch.ParentCustomerID = CustomerID
        AND (s.CreatedByCustomerID = ch.CustomerID OR EXISTS (SELECT 1 FROM Customers_Suppliers chs WHERE chs.CustomerID = ch.CustomerID AND chs.SupplierID = s.SupplierID)))))
  ORDER BY s.Name, s.SupplierID
  LIMIT lim OFFSET off;
END //

-- the suppliers that have categories of their own
CREATE PROCEDURE GetSuppliersWithCategories(IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT s.SupplierID, s.Name, s.ContactName, s.Email, s.PhoneNumber, s.MobileNumber, s.CurrencyID, s.Address, s.City, s.PostalCode,
    s.Country, s.QualityLevel, s.WebsiteURL, s.IsDeleted, s.ParentSupplierID, s.CreatedByCustomerID, c.Name AS CustomerName,
    (SELECT MIN(cs.CustomerID) FROM Customers_Suppliers cs WHERE cs.SupplierID = s.SupplierID) AS CustomerID,
    NOT EXISTS (SELECT 1 FROM Products p WHERE p.SupplierID = s.SupplierID) AS IsDeletable,
    TRUE AS IsEditable, -- fixed value: no shop is logged in on this list, so each supplier is editable as GetSuppliers answers then
    COUNT(*) OVER () AS TotalItemsCount
  FROM Suppliers s
  LEFT JOIN Customers c ON c.CustomerID = s.CreatedByCustomerID
  WHERE s.IsDeleted = 0
    AND EXISTS (SELECT 1 FROM Categories ca WHERE ca.SupplierID = s.SupplierID AND ca.isDeleted = 0)
  ORDER BY s.Name, s.SupplierID
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE CreateSupplier(IN Name VARCHAR(100), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN CurrencyID INT, IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100),
  IN Country VARCHAR(2), IN QualityLevel INT, IN WebsiteURL VARCHAR(100), IN ParentSupplierID INT, IN CreatedByCustomerID INT,
  OUT SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Suppliers (Name, ContactName, Email, PhoneNumber, MobileNumber, CurrencyID, Address, City, PostalCode, Country,
    QualityLevel, WebsiteURL, ParentSupplierID, CreatedByCustomerID)
  VALUES (Name, ContactName, Email, PhoneNumber, MobileNumber, CurrencyID, Address, City, PostalCode, Country,
    QualityLevel, WebsiteURL, ParentSupplierID, CreatedByCustomerID);
  SET SupplierID = LAST_INSERT_ID();
END //

CREATE PROCEDURE UpdateSupplier(IN Name VARCHAR(100), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN CurrencyID INT, IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100),
  IN Country VARCHAR(2), IN QualityLevel INT, IN WebsiteURL VARCHAR(100), IN ParentSupplierID INT, IN CreatedByCustomerID INT,
  IN SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Suppliers s WHERE s.SupplierID = SupplierID AND s.IsDeleted = 0);
  UPDATE Suppliers s SET s.Name = Name, s.ContactName = ContactName, s.Email = Email, s.PhoneNumber = PhoneNumber,
    s.MobileNumber = MobileNumber, s.CurrencyID = CurrencyID, s.Address = Address, s.City = City, s.PostalCode = PostalCode,
    s.Country = Country, s.QualityLevel = QualityLevel, s.WebsiteURL = WebsiteURL, s.ParentSupplierID = ParentSupplierID,
    s.CreatedByCustomerID = CreatedByCustomerID
  WHERE s.SupplierID = SupplierID AND s.IsDeleted = 0;
END //

-- the supplier's link to the customer: SupplierAction 'insert' adds it, 'delete' removes it
CREATE PROCEDURE ApplySupplierAction(IN SupplierID INT, IN CustomerID INT, IN SupplierAction VARCHAR(50))
BEGIN
  IF CustomerID IS NOT NULL AND LOWER(SupplierAction) = 'insert' THEN
    INSERT IGNORE INTO Customers_Suppliers (CustomerID, SupplierID) VALUES (CustomerID, SupplierID);
  ELSEIF CustomerID IS NOT NULL AND LOWER(SupplierAction) = 'delete' THEN
    DELETE cs FROM Customers_Suppliers cs WHERE cs.CustomerID = CustomerID AND cs.SupplierID = SupplierID;
  END IF;
END //

CREATE PROCEDURE CreateSupplierWithAction(IN Name VARCHAR(100), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN CurrencyID INT, IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100),
  IN Country VARCHAR(2), IN QualityLevel INT, IN WebsiteURL VARCHAR(100), IN ParentSupplierID INT, IN CreatedByCustomerID INT,
  IN CustomerID INT, IN SupplierAction VARCHAR(50), OUT SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL CreateSupplier(Name, ContactName, Email, PhoneNumber, MobileNumber, CurrencyID, Address, City, PostalCode, Country,
    QualityLevel, WebsiteURL, ParentSupplierID, CreatedByCustomerID, SupplierID, RETURN_VALUE);
  CALL ApplySupplierAction(SupplierID, CustomerID, SupplierAction);
END //

CREATE PROCEDURE UpdateSupplierWithAction(IN Name VARCHAR(100), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN CurrencyID INT, IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100),
  IN Country VARCHAR(2), IN QualityLevel INT, IN WebsiteURL VARCHAR(100), IN ParentSupplierID INT, IN CreatedByCustomerID INT,
  IN SupplierID INT, IN CustomerID INT, IN SupplierAction VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  CALL UpdateSupplier(Name, ContactName, Email, PhoneNumber, MobileNumber, CurrencyID, Address, City, PostalCode, Country,
    QualityLevel, WebsiteURL, ParentSupplierID, CreatedByCustomerID, SupplierID, RETURN_VALUE);
  IF RETURN_VALUE = 1 THEN
    CALL ApplySupplierAction(SupplierID, CustomerID, SupplierAction);
  END IF;
END //

CREATE PROCEDURE UpdateSupplierQualityLevel(IN SupplierID INT, IN QualityLevel INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Suppliers s WHERE s.SupplierID = SupplierID AND s.IsDeleted = 0
    AND (CustomerID IS NULL OR s.CreatedByCustomerID = CustomerID));
  UPDATE Suppliers s SET s.QualityLevel = QualityLevel
  WHERE s.SupplierID = SupplierID AND s.IsDeleted = 0 AND (CustomerID IS NULL OR s.CreatedByCustomerID = CustomerID);
END //

CREATE PROCEDURE DeleteSupplier(IN SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Suppliers s WHERE s.SupplierID = SupplierID AND s.IsDeleted = 0);
  UPDATE Suppliers s SET s.IsDeleted = 1 WHERE s.SupplierID = SupplierID;
END //

CREATE PROCEDURE GetCustomerSuppliers(IN CustomerID INT, IN IsOrderbyname BOOLEAN, IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT cs.CustomerID, cs.SupplierID
  FROM Customers_Suppliers cs
  JOIN Suppliers s ON s.SupplierID = cs.SupplierID AND s.IsDeleted = 0
  WHERE (CustomerID IS NULL OR cs.CustomerID = CustomerID)
    AND (LoggedInCustomerID IS NULL OR s.CreatedByCustomerID IS NULL OR s.CreatedByCustomerID = LoggedInCustomerID)
  ORDER BY CASE WHEN IFNULL(IsOrderbyname, 0) = 1 THEN s.Name END, cs.SupplierID;
END //

-- RETURN_VALUE: 1 removed, 2 removed and inserted, 3 inserted, 0 nothing done
CREATE PROCEDURE CreateCustomerSupplier(IN CustomerID INT, IN SuppliersTableParameter LONGTEXT, OUT ReturnMessage VARCHAR(500), OUT RETURN_VALUE INT)
BEGIN
  DECLARE removed INT;
  DECLARE inserted INT;
  DELETE cs FROM Customers_Suppliers cs
  JOIN JSON_TABLE(SuppliersTableParameter, '$[*]' COLUMNS (SupplierID INT PATH '$.SupplierID', Action VARCHAR(20) PATH '$.Action')) t
    ON t.SupplierID = cs.SupplierID AND t.Action = 'delete'
  WHERE cs.CustomerID = CustomerID;
  SET removed = ROW_COUNT();
  INSERT IGNORE INTO Customers_Suppliers (CustomerID, SupplierID)
  SELECT CustomerID, t.SupplierID
  FROM JSON_TABLE(SuppliersTableParameter, '$[*]' COLUMNS (SupplierID INT PATH '$.SupplierID', Action VARCHAR(20) PATH '$.Action')) t
  JOIN Suppliers s ON s.SupplierID = t.SupplierID AND s.IsDeleted = 0
  WHERE t.Action = 'insert';
  SET inserted = ROW_COUNT();
  SET RETURN_VALUE = CASE WHEN removed > 0 AND inserted > 0 THEN 2 WHEN removed > 0 THEN 1 WHEN inserted > 0 THEN 3 ELSE 0 END;
  SET ReturnMessage = IF(RETURN_VALUE = 0, 'No supplier was removed or inserted', '');
END //

CREATE PROCEDURE CheckSupplierName(IN SupplierName VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Suppliers s WHERE s.Name = SupplierName AND s.IsDeleted = 0);
END //

CREATE PROCEDURE GetSupplierProductCount(IN CustomerID INT, IN SupplierIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT s.SupplierID, s.Name AS SupplierName, COUNT(p.ProductID) AS ProductCount
  FROM JSON_TABLE(SupplierIDs, '$[*]' COLUMNS (SupplierID INT PATH '$.SupplierID')) t
  JOIN Suppliers s ON s.SupplierID = t.SupplierID
  LEFT JOIN Products p ON p.SupplierID = s.SupplierID AND p.isDeleted = 0
    AND (IFNULL(CustomerID, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1))
  GROUP BY s.SupplierID, s.Name
  ORDER BY s.Name, s.SupplierID;
END //

-- Undersuppliers

CREATE PROCEDURE GetUndersuppliers(IN PageSize INT, IN PageIndex INT, IN CustomerID INT, IN UndersupplierName VARCHAR(150), IN SupplierID INT,
  IN UndersupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT u.UndersupplierID, u.CustomerID, u.Name, u.ContactName, u.Email, u.PhoneNumber, u.MobileNumber, u.Address, u.City,
    u.PostalCode, u.Country, u.WebsiteURL, u.QualityLevel, u.SupplierID, COUNT(*) OVER () AS TotalItemsCount
  FROM Undersuppliers u
  WHERE u.IsDeleted = 0
    AND (UndersupplierID IS NULL OR u.UndersupplierID = UndersupplierID)
    AND (CustomerID IS NULL OR u.CustomerID = CustomerID)
    AND (UndersupplierName IS NULL OR u.Name LIKE CONCAT('%', UndersupplierName, '%'))
    AND (SupplierID IS NULL OR u.SupplierID = SupplierID)
  ORDER BY u.Name, u.UndersupplierID
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE CreateUndersupplier(IN Name VARCHAR(150), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100), IN Country VARCHAR(2),
  IN CustomerID INT, IN WebsiteURL VARCHAR(100), IN QualityLevel INT, IN SupplierID INT, OUT UndersupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Undersuppliers (Name, ContactName, Email, PhoneNumber, MobileNumber, Address, City, PostalCode, Country, CustomerID,
    WebsiteURL, QualityLevel, SupplierID)
  VALUES (Name, ContactName, Email, PhoneNumber, MobileNumber, Address, City, PostalCode, Country, CustomerID,
    WebsiteURL, QualityLevel, SupplierID);
  SET UndersupplierID = LAST_INSERT_ID();
END //

CREATE PROCEDURE UpdateUndersupplier(IN Name VARCHAR(150), IN ContactName VARCHAR(100), IN Email VARCHAR(100), IN PhoneNumber VARCHAR(100),
  IN MobileNumber VARCHAR(100), IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100), IN Country VARCHAR(2),
  IN UndersupplierID INT, IN CustomerID INT, IN WebsiteURL VARCHAR(100), IN QualityLevel INT, IN SupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Undersuppliers u WHERE u.UndersupplierID = UndersupplierID AND u.IsDeleted = 0);
  UPDATE Undersuppliers u SET u.Name = Name, u.ContactName = ContactName, u.Email = Email, u.PhoneNumber = PhoneNumber,
    u.MobileNumber = MobileNumber, u.Address = Address, u.City = City, u.PostalCode = PostalCode, u.Country = Country,
    u.CustomerID = CustomerID, u.WebsiteURL = WebsiteURL, u.QualityLevel = QualityLevel, u.SupplierID = SupplierID
  WHERE u.UndersupplierID = UndersupplierID AND u.IsDeleted = 0;
END //

CREATE PROCEDURE DeleteUndersupplier(IN UndersupplierID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Undersuppliers u WHERE u.UndersupplierID = UndersupplierID AND u.IsDeleted = 0);
  UPDATE Undersuppliers u SET u.IsDeleted = 1 WHERE u.UndersupplierID = UndersupplierID;
END //

-- Supplier reviews

CREATE PROCEDURE GetSupplierReviews(IN SupplierID INT, IN UserID INT, IN SupplierReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.SupplierReviewID, r.SupplierID, r.UserID, u.Username AS UserName, r.`Rank`, r.Title, r.Comment, r.ReviewDate, r.IsDeleted
  FROM SupplierReviews r
  LEFT JOIN Users u ON u.UserID = r.UserID
  WHERE r.IsDeleted = 0
    AND (SupplierReviewID IS NULL OR r.SupplierReviewID = SupplierReviewID)
    AND (SupplierID IS NULL OR r.SupplierID = SupplierID)
    AND (UserID IS NULL OR r.UserID = UserID)
  ORDER BY r.ReviewDate DESC, r.SupplierReviewID DESC;
END //

CREATE PROCEDURE CreateSupplierReview(IN SupplierID INT, IN UserID INT, IN `Rank` INT, IN Title VARCHAR(100), IN Comment LONGTEXT,
  OUT SupplierReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO SupplierReviews (SupplierID, UserID, `Rank`, Title, Comment, ReviewDate)
  VALUES (SupplierID, UserID, `Rank`, Title, Comment, NOW());
  SET SupplierReviewID = LAST_INSERT_ID();
END //

CREATE PROCEDURE DeleteSupplierReview(IN SupplierReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM SupplierReviews r WHERE r.SupplierReviewID = SupplierReviewID AND r.IsDeleted = 0);
  UPDATE SupplierReviews r SET r.IsDeleted = 1 WHERE r.SupplierReviewID = SupplierReviewID;
END //

-- Logistics vendors and warehouses

CREATE PROCEDURE GetLogisticsVendors(IN CustomerID INT, IN PageSize INT, IN PageIndex INT, IN LogisticsVendorID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT l.LogisticsVendorID, l.Name, l.Address, l.City, l.PostalCode, l.Country, l.ContactPerson, l.Email, l.PhoneNumber,
    l.HandlingPricePerOrderItem, l.MinimumHandlingPricePerSuborder, l.HandlingCurrencyID, cu.Code AS HandlingCurrencyCode,
    CASE WHEN CustomerID IS NULL OR l.CustomerID = CustomerID THEN 1 ELSE 0 END AS IsEditable,
    COUNT(*) OVER () AS TotalItemsCount
  FROM LogisticsVendors l
  LEFT JOIN Currencies cu ON cu.CurrencyID = l.HandlingCurrencyID
  WHERE l.IsDeleted = 0
    AND (LogisticsVendorID IS NULL OR l.LogisticsVendorID = LogisticsVendorID)
    AND (CustomerID IS NULL OR l.CustomerID IS NULL OR l.CustomerID = CustomerID)
  ORDER BY l.Name, l.LogisticsVendorID
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE CreateLogisticsVendor(IN Name VARCHAR(255), IN Address VARCHAR(500), IN City VARCHAR(100), IN PostalCode VARCHAR(100),
  IN Country VARCHAR(100), IN ContactPerson VARCHAR(255), IN Email VARCHAR(255), IN PhoneNumber VARCHAR(100), IN CustomerID INT,
  IN HandlingPricePerOrderItem DECIMAL(18,4), IN MinimumHandlingPricePerSuborder DECIMAL(18,4), IN HandlingCurrencyID INT,
  OUT LogisticsVendorID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO LogisticsVendors (Name, Address, City, PostalCode, Country, ContactPerson, Email, PhoneNumber, CustomerID,
    HandlingPricePerOrderItem, MinimumHandlingPricePerSuborder, HandlingCurrencyID)
  VALUES (Name, Address, City, PostalCode, Country, ContactPerson, Email, PhoneNumber, CustomerID,
    HandlingPricePerOrderItem, MinimumHandlingPricePerSuborder, HandlingCurrencyID);
  SET LogisticsVendorID = LAST_INSERT_ID();
END //

-- RETURN_VALUE 0 on success, as the caller reads it
CREATE PROCEDURE UpdateLogisticsVendor(IN LogisticsVendorID INT, IN Name VARCHAR(255), IN Address VARCHAR(500), IN City VARCHAR(100),
  IN PostalCode VARCHAR(100), IN Country VARCHAR(100), IN ContactPerson VARCHAR(255), IN Email VARCHAR(255), IN PhoneNumber VARCHAR(100),
  IN HandlingPricePerOrderItem DECIMAL(18,4), IN MinimumHandlingPricePerSuborder DECIMAL(18,4), IN HandlingCurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM LogisticsVendors l WHERE l.LogisticsVendorID = LogisticsVendorID AND l.IsDeleted = 0), 0, -1);
  UPDATE LogisticsVendors l SET l.Name = Name, l.Address = Address, l.City = City, l.PostalCode = PostalCode, l.Country = Country,
    l.ContactPerson = ContactPerson, l.Email = Email, l.PhoneNumber = PhoneNumber, l.HandlingPricePerOrderItem = HandlingPricePerOrderItem,
    l.MinimumHandlingPricePerSuborder = MinimumHandlingPricePerSuborder, l.HandlingCurrencyID = HandlingCurrencyID
  WHERE l.LogisticsVendorID = LogisticsVendorID AND l.IsDeleted = 0;
END //

CREATE PROCEDURE DeleteLogisticsVendor(IN LogisticsVendorID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM LogisticsVendors l WHERE l.LogisticsVendorID = LogisticsVendorID AND l.IsDeleted = 0);
  UPDATE LogisticsVendors l SET l.IsDeleted = 1 WHERE l.LogisticsVendorID = LogisticsVendorID;
END //

CREATE PROCEDURE GetWarehouses(IN LogisticsVendorID INT, IN CustomerID INT, IN PageSize INT, IN PageIndex INT, IN ReturnAllWarehouses BOOLEAN,
  IN WarehouseID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IF(IFNULL(ReturnAllWarehouses, 0) = 1, 2147483647, IFNULL(PageSize, 2147483647));
  DECLARE off INT DEFAULT IF(IFNULL(ReturnAllWarehouses, 0) = 1, 0, (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0));
  SELECT w.WarehouseID, w.Name, w.LogisticsVendorID, l.Name AS LogisticsVendorName, w.Address, w.City, w.PostalCode, w.Country,
    w.ContactPerson, w.Email, w.PhoneNumber, w.HandlingPricePerOrderItem, w.MinimumHandlingPricePerSuborder, w.HandlingCurrencyID,
    cu.Code AS HandlingCurrencyCode, w.WarehousePackingCost,
    CASE WHEN CustomerID IS NULL OR l.CustomerID = CustomerID THEN 1 ELSE 0 END AS IsEditable,
    COUNT(*) OVER () AS TotalItemsCount
  FROM Warehouses w
  JOIN LogisticsVendors l ON l.LogisticsVendorID = w.LogisticsVendorID
  LEFT JOIN Currencies cu ON cu.CurrencyID = w.HandlingCurrencyID
  WHERE w.IsDeleted = 0
    AND (WarehouseID IS NULL OR w.WarehouseID = WarehouseID)
    AND (LogisticsVendorID IS NULL OR w.LogisticsVendorID = LogisticsVendorID)
    AND (CustomerID IS NULL OR l.CustomerID IS NULL OR l.CustomerID = CustomerID)
  ORDER BY w.Name, w.WarehouseID
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE Createwarehouse(IN LogisticsVendorID INT, IN Name VARCHAR(255), IN Address VARCHAR(500), IN City VARCHAR(100),
  IN PostalCode VARCHAR(100), IN Country VARCHAR(100), IN ContactPerson VARCHAR(255), IN Email VARCHAR(255), IN PhoneNumber VARCHAR(100),
  IN HandlingPricePerOrderItem DECIMAL(18,4), IN MinimumHandlingPricePerSuborder DECIMAL(18,4), IN HandlingCurrencyID INT,
  IN WarehousePackingCost DECIMAL(18,4), OUT WarehouseID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Warehouses (LogisticsVendorID, Name, Address, City, PostalCode, Country, ContactPerson, Email, PhoneNumber,
    HandlingPricePerOrderItem, MinimumHandlingPricePerSuborder, HandlingCurrencyID, WarehousePackingCost)
  VALUES (LogisticsVendorID, Name, Address, City, PostalCode, Country, ContactPerson, Email, PhoneNumber,
    HandlingPricePerOrderItem, MinimumHandlingPricePerSuborder, HandlingCurrencyID, WarehousePackingCost);
  SET WarehouseID = LAST_INSERT_ID();
END //

-- RETURN_VALUE 0 on success, as the caller reads it
CREATE PROCEDURE UpdateWarehouse(IN WarehouseID INT, IN Name VARCHAR(255), IN Address VARCHAR(500), IN City VARCHAR(100),
  IN PostalCode VARCHAR(100), IN Country VARCHAR(100), IN ContactPerson VARCHAR(255), IN Email VARCHAR(255), IN PhoneNumber VARCHAR(100),
  IN HandlingPricePerOrderItem DECIMAL(18,4), IN MinimumHandlingPricePerSuborder DECIMAL(18,4), IN HandlingCurrencyID INT,
  IN WarehousePackingCost DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM Warehouses w WHERE w.WarehouseID = WarehouseID AND w.IsDeleted = 0), 0, -1);
  UPDATE Warehouses w SET w.Name = Name, w.Address = Address, w.City = City, w.PostalCode = PostalCode, w.Country = Country,
    w.ContactPerson = ContactPerson, w.Email = Email, w.PhoneNumber = PhoneNumber, w.HandlingPricePerOrderItem = HandlingPricePerOrderItem,
    w.MinimumHandlingPricePerSuborder = MinimumHandlingPricePerSuborder, w.HandlingCurrencyID = HandlingCurrencyID,
    w.WarehousePackingCost = WarehousePackingCost
  WHERE w.WarehouseID = WarehouseID AND w.IsDeleted = 0;
END //

CREATE PROCEDURE DeleteWarehouse(IN WarehouseID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Warehouses w WHERE w.WarehouseID = WarehouseID AND w.IsDeleted = 0);
  UPDATE Warehouses w SET w.IsDeleted = 1 WHERE w.WarehouseID = WarehouseID;
END //

-- Inquiries

CREATE PROCEDURE getInquiries(IN Important BOOLEAN, IN PageSize INT, IN PageIndex INT, IN CustomerID INT, IN UserID INT, IN InquiryID INT,
  OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  CREATE OR REPLACE TEMPORARY TABLE InquiriesPage AS
  SELECT i.InquiryID, i.InquiryStatusID, st.Code AS InquiryStatusCode, i.UserID, i.ProductID, i.ProductIdManual, i.ProductName,
    i.CustomerID, i.CompanyName, i.Email, i.ProductDescription, i.Quantity, i.Color, i.Logo, i.DeliveryDate, i.TargetPrice, i.Comment,
    i.isImportant, i.InquiryDate, i.isUnreadLink, i.isUnreadWebshop, c.Name, c.ContactEmail, c.CompanyName AS WebshopName,
    COUNT(*) OVER () AS TotalItemsCount
  FROM Inquiries i
  JOIN InquiryStatuses st ON st.InquiryStatusID = i.InquiryStatusID
  LEFT JOIN Customers c ON c.CustomerID = i.CustomerID
  WHERE i.IsDeleted = 0
    AND (InquiryID IS NULL OR i.InquiryID = InquiryID)
    AND (IFNULL(Important, 0) = 0 OR i.isImportant = 1)
    AND (IFNULL(CustomerID, 0) = 0 OR i.CustomerID = CustomerID)
    AND (UserID IS NULL OR i.UserID = UserID)
  ORDER BY i.InquiryDate DESC, i.InquiryID DESC
  LIMIT lim OFFSET off;
  SELECT * FROM InquiriesPage;
  SELECT f.InquiryFileID, f.InquiryID, f.FileName
  FROM InquiryFiles f JOIN InquiriesPage p ON p.InquiryID = f.InquiryID
  ORDER BY f.InquiryFileID;
  DROP TEMPORARY TABLE InquiriesPage;
END //

CREATE PROCEDURE UpdateInquirySetIsImportnat(IN InquiryID INT, IN IsImportant BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Inquiries i WHERE i.InquiryID = InquiryID AND i.IsDeleted = 0);
  UPDATE Inquiries i SET i.isImportant = IsImportant WHERE i.InquiryID = InquiryID AND i.IsDeleted = 0;
END //

CREATE PROCEDURE DeleteInquiry(IN InquiryID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Inquiries i WHERE i.InquiryID = InquiryID AND i.IsDeleted = 0);
  UPDATE Inquiries i SET i.IsDeleted = 1 WHERE i.InquiryID = InquiryID;
END //

-- read by the webshop (CustomerID given) or by the shop's own staff
CREATE PROCEDURE SetInquiryAsRead(IN InquiryID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Inquiries i WHERE i.InquiryID = InquiryID AND i.IsDeleted = 0);
  UPDATE Inquiries i SET i.isUnreadWebshop = IF(CustomerID IS NULL, i.isUnreadWebshop, 0), i.isUnreadLink = IF(CustomerID IS NULL, 0, i.isUnreadLink)
  WHERE i.InquiryID = InquiryID AND i.IsDeleted = 0;
END //

-- Claims

CREATE PROCEDURE GetClaims(IN ClaimID INT, IN AllClaims BOOLEAN, IN SendClaims BOOLEAN, IN Inbox BOOLEAN, IN Drafts BOOLEAN, IN Important BOOLEAN,
  IN Trash BOOLEAN, IN UserID INT, IN CustomerID INT, IN RelatedToClaimID INT, IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10),
  OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT c.ClaimID, c.SenderID, c.ReceiverID, c.CustomerID, c.SendingTime, c.SenderType, c.ReceiverType, c.ImportantForSender,
    c.ImportantForReceiver, c.Drafts, c.TrashForSender, c.TrashForReceiver, c.isDeleted, c.Locked, c.LockedByAdminID, c.OrderNo,
    c.DeliveryDate, c.QuantityOfWholeShipment, c.QuantityOfDefectGoods, c.Compensation, c.Complainment, c.ApprovarPictureName,
    c.RelatedToClaimID, c.Status, c.ClaimTypeID, t.Name AS ClaimType, c.DiscountPercentage, c.isUnreadLink, c.isUnreadWebshop,
    COUNT(*) OVER () AS TotalItemsCount
  FROM Claims c
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN ClaimTypeTranslations t ON t.ClaimTypeID = c.ClaimTypeID AND t.LanguageID = l.LanguageID
  WHERE c.isDeleted = 0
    AND (ClaimID IS NULL OR c.ClaimID = ClaimID)
    AND (IFNULL(CustomerID, 0) = 0 OR c.CustomerID = CustomerID)
    AND (RelatedToClaimID IS NULL OR c.RelatedToClaimID = RelatedToClaimID)
    AND (IFNULL(AllClaims, 0) = 0 OR c.SenderID = UserID OR c.ReceiverID = UserID)
    AND (IFNULL(SendClaims, 0) = 0 OR (c.SenderID = UserID AND c.Drafts = 0 AND c.TrashForSender = 0))
    AND (IFNULL(Inbox, 0) = 0 OR (c.ReceiverID = UserID AND c.Drafts = 0 AND c.TrashForReceiver = 0))
    AND (IFNULL(Drafts, 0) = 0 OR (c.SenderID = UserID AND c.Drafts = 1))
    AND (IFNULL(Important, 0) = 0 OR (c.SenderID = UserID AND c.ImportantForSender = 1) OR (c.ReceiverID = UserID AND c.ImportantForReceiver = 1))
    AND (IFNULL(Trash, 0) = 0 OR (c.SenderID = UserID AND c.TrashForSender = 1) OR (c.ReceiverID = UserID AND c.TrashForReceiver = 1))
  ORDER BY c.SendingTime DESC, c.ClaimID DESC
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE GetClaim(IN ClaimID INT, IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT c.ClaimID, c.SenderID, c.ReceiverID, c.CustomerID, c.SendingTime, c.SenderType, c.ReceiverType, c.ImportantForSender,
    c.ImportantForReceiver, c.Drafts, c.TrashForSender, c.TrashForReceiver, c.isDeleted, c.Locked, c.LockedByAdminID, c.OrderNo,
    c.DeliveryDate, c.QuantityOfWholeShipment, c.QuantityOfDefectGoods, c.Compensation, c.Complainment, c.ApprovarPictureName,
    c.RelatedToClaimID, c.Status, c.ClaimTypeID, t.Name AS ClaimTypeName, c.DiscountPercentage, c.ClaimDescription,
    pn.PropertyValue AS ProductName, p.ImageName, p.SupplierID, p.ProductIdManual, c.isUnreadLink, c.isUnreadWebshop,
    cu.Name, cu.ContactEmail, cu.CompanyName
  FROM Claims c
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Products p ON p.ProductID = (SELECT oi.ProductID FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID
    WHERE oi.OrderItemIdManual = c.OrderNo OR o.OrderIdManual = c.OrderNo ORDER BY oi.OrderItemIdManual = c.OrderNo DESC, oi.OrderItemID LIMIT 1)
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName' AND pn.LanguageID = l.LanguageID
  LEFT JOIN ClaimTypeTranslations t ON t.ClaimTypeID = c.ClaimTypeID AND t.LanguageID = l.LanguageID
  LEFT JOIN Customers cu ON cu.CustomerID = c.CustomerID
  WHERE c.ClaimID = ClaimID AND c.isDeleted = 0;
  SELECT f.ClaimFileID, f.ClaimID, f.FileName FROM ClaimFiles f WHERE f.ClaimID = ClaimID ORDER BY f.ClaimFileID;
END //

CREATE PROCEDURE CreateClaim(IN SenderID INT, IN ReceiverID INT, IN CustomerID INT, IN SenderType VARCHAR(50), IN ReceiverType VARCHAR(50),
  IN SendingTime DATETIME, IN ClaimTypeID INT, IN DiscountPercentage DOUBLE, IN ClaimDescription VARCHAR(500), IN OrderNo VARCHAR(50),
  IN DeliveryDate DATETIME, IN QuantityOfWholeShipment DOUBLE, IN QuantityOfDefectGoods DOUBLE, IN Compensation VARCHAR(50),
  IN Complainment VARCHAR(500), IN ApprovarPictureName VARCHAR(100), IN ClaimFilesTableParameter LONGTEXT, OUT ClaimID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Claims (SenderID, ReceiverID, CustomerID, SenderType, ReceiverType, SendingTime, ClaimTypeID, DiscountPercentage,
    ClaimDescription, OrderNo, DeliveryDate, QuantityOfWholeShipment, QuantityOfDefectGoods, Compensation, Complainment, ApprovarPictureName)
  VALUES (SenderID, ReceiverID, CustomerID, SenderType, ReceiverType, SendingTime, ClaimTypeID, DiscountPercentage,
    ClaimDescription, OrderNo, DeliveryDate, QuantityOfWholeShipment, QuantityOfDefectGoods, Compensation, Complainment, ApprovarPictureName);
  SET ClaimID = LAST_INSERT_ID();
  INSERT INTO ClaimFiles (ClaimID, FileName)
  SELECT ClaimID, f.FileName
  FROM JSON_TABLE(IFNULL(ClaimFilesTableParameter, '[]'), '$[*]' COLUMNS (FileName VARCHAR(100) PATH '$.FileName')) f;
END //

CREATE PROCEDURE UpdateClaim(IN ClaimID INT, IN ImportantForSender BOOLEAN, IN ImportantForReceiver BOOLEAN, IN Drafts BOOLEAN, IN Locked BOOLEAN,
  IN LockedByAdminID INT, IN TrashForSender BOOLEAN, IN TrashForReceiver BOOLEAN, IN isDeleted BOOLEAN, IN Status VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Claims c SET
    c.ImportantForSender = IFNULL(ImportantForSender, c.ImportantForSender),
    c.ImportantForReceiver = IFNULL(ImportantForReceiver, c.ImportantForReceiver),
    c.Drafts = IFNULL(Drafts, c.Drafts),
    c.Locked = IFNULL(Locked, c.Locked),
    c.LockedByAdminID = IF(Drafts IS NULL, c.LockedByAdminID, LockedByAdminID),
    c.TrashForSender = IFNULL(TrashForSender, c.TrashForSender),
    c.TrashForReceiver = IFNULL(TrashForReceiver, c.TrashForReceiver),
    c.isDeleted = IFNULL(isDeleted, c.isDeleted),
    c.Status = IFNULL(Status, c.Status)
  WHERE c.ClaimID = ClaimID;
END //

CREATE PROCEDURE DeleteClaim(IN ClaimID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Claims c WHERE c.ClaimID = ClaimID AND c.isDeleted = 0);
  UPDATE Claims c SET c.isDeleted = 1 WHERE c.ClaimID = ClaimID;
END //

-- Status NEW, INPROGRESS, RESOLVED; RECENT counts the claims of the last 7 days
CREATE PROCEDURE GetClaimsNo(IN Status VARCHAR(50), IN UserID INT, IN UserType VARCHAR(50), OUT Num INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT COUNT(*) INTO Num
  FROM Claims c
  WHERE c.isDeleted = 0 AND c.Drafts = 0
    AND ((c.SenderID = UserID AND c.SenderType = UserType) OR (c.ReceiverID = UserID AND c.ReceiverType = UserType))
    AND (IF(Status = 'RECENT', c.SendingTime >= NOW() - INTERVAL 7 DAY, c.Status = Status));
END //

CREATE PROCEDURE SetClaimAsRead(IN ClaimID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Claims c WHERE c.ClaimID = ClaimID AND c.isDeleted = 0);
  UPDATE Claims c SET c.isUnreadWebshop = IF(CustomerID IS NULL, c.isUnreadWebshop, 0), c.isUnreadLink = IF(CustomerID IS NULL, 0, c.isUnreadLink)
  WHERE c.ClaimID = ClaimID AND c.isDeleted = 0;
END //

CREATE PROCEDURE GetClaimTypes(IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT ct.ClaimTypeID, t.Name AS ClaimType
  FROM ClaimTypes ct
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN ClaimTypeTranslations t ON t.ClaimTypeID = ct.ClaimTypeID AND t.LanguageID = l.LanguageID
  ORDER BY ct.ClaimTypeID;
END //

DELIMITER ;
