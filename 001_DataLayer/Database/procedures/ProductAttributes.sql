-- Procedures of the product attributes: sizes, colours, properties, tags, roles, groups, batches, blocks, likes, reviews.
-- Translations table parameters come as JSON rows: TranslationID, LanguageID, LanguageCode, ObjectID, ObjectType, PropertyName, PropertyValue, ParentUID, Action.
DELIMITER //

-- Writes the translation rows of one object: insert/update replace the value, delete removes it; rows of another ParentUID are left out.
CREATE PROCEDURE SaveProductAttributeTranslations(IN pObjectType VARCHAR(50), IN pObjectID INT, IN pTranslations LONGTEXT, IN pParentUID VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  DELETE t FROM Translations t
  JOIN JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', ParentUID VARCHAR(50) PATH '$.ParentUID', Act VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode
  WHERE t.ObjectType = pObjectType AND t.ObjectID = pObjectID AND t.PropertyName = j.PropertyName
    AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND j.Act IN ('insert', 'update', 'delete')
    AND (pParentUID IS NULL OR j.ParentUID = pParentUID);

  INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
  SELECT IFNULL(j.LanguageID, l.LanguageID), pObjectID, pObjectType, j.PropertyName, j.PropertyValue
  FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue VARCHAR(4000) PATH '$.PropertyValue',
       ParentUID VARCHAR(50) PATH '$.ParentUID', Act VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode
  WHERE j.Act IN ('insert', 'update') AND j.PropertyValue IS NOT NULL AND IFNULL(j.LanguageID, l.LanguageID) IS NOT NULL
    AND (pParentUID IS NULL OR j.ParentUID = pParentUID);
  SET RETURN_VALUE = 0;
END //

-- True when another object of the type already has one of the given names in the same language.
CREATE FUNCTION ProductAttributeNameTaken(pObjectType VARCHAR(50), pPropertyName VARCHAR(50), pObjectID INT, pTranslations LONGTEXT) RETURNS BOOLEAN
BEGIN
  DECLARE vTaken BOOLEAN DEFAULT 0;
  SELECT EXISTS (
    SELECT 1
    FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
         PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue VARCHAR(4000) PATH '$.PropertyValue', Act VARCHAR(20) PATH '$.Action')) j
    LEFT JOIN Languages l ON l.Code = j.LanguageCode
    JOIN Translations t ON t.ObjectType = pObjectType AND t.PropertyName = pPropertyName
      AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND t.PropertyValue = j.PropertyValue AND t.ObjectID <> IFNULL(pObjectID, 0)
    WHERE j.PropertyName = pPropertyName AND j.Act IN ('insert', 'update')) INTO vTaken;
  RETURN vTaken;
END //

-- The object's value of a translated property in the language (English when the language has none).
CREATE FUNCTION ProductAttributeName(pObjectType VARCHAR(50), pObjectID INT, pPropertyName VARCHAR(50), pLanguageCode VARCHAR(10)) RETURNS VARCHAR(4000)
BEGIN
  RETURN (SELECT t.PropertyValue FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
          WHERE t.ObjectType = pObjectType AND t.ObjectID = pObjectID AND t.PropertyName = pPropertyName AND l.Code IN (IFNULL(pLanguageCode, 'en'), 'en')
          ORDER BY l.Code = IFNULL(pLanguageCode, 'en') DESC LIMIT 1);
END //

-- ---------------------------------------------------------------- sizes

CREATE PROCEDURE GetProductSizes(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN ProductSizeID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpSizes;
  CREATE TEMPORARY TABLE tmpSizes AS
  SELECT s.ProductSizeID, s.SupplierID
  FROM ProductSizes s
  WHERE (ProductSizeID IS NULL OR s.ProductSizeID = ProductSizeID)
    AND (SupplierID IS NULL OR s.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR s.isDeleted = 0)
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductSizes' AND t.ObjectID = s.ProductSizeID
                                 AND t.PropertyName = 'ProductSizeName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')));
  SELECT x.ProductSizeID, x.SupplierID FROM tmpSizes x;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductSizes' AND t.ObjectID IN (SELECT x.ProductSizeID FROM tmpSizes x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductSizesWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN PageSize INT, IN PageIndex INT,
  IN ProductSizeID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DROP TEMPORARY TABLE IF EXISTS tmpSizes;
  CREATE TEMPORARY TABLE tmpSizes AS
  SELECT s.ProductSizeID, s.SupplierID, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductSizes s
  WHERE (ProductSizeID IS NULL OR s.ProductSizeID = ProductSizeID)
    AND (SupplierID IS NULL OR s.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR s.isDeleted = 0)
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductSizes' AND t.ObjectID = s.ProductSizeID
                                 AND t.PropertyName = 'ProductSizeName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY ProductAttributeName('ProductSizes', s.ProductSizeID, 'ProductSizeName', LanguageCode), s.ProductSizeID
  LIMIT vOffset, vLimit;
  SELECT x.ProductSizeID, x.SupplierID, x.TotalItemsCount FROM tmpSizes x;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductSizes' AND t.ObjectID IN (SELECT x.ProductSizeID FROM tmpSizes x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductSize(IN SupplierID INT, IN TranslationsTableParameter LONGTEXT, OUT ProductSizeID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductAttributeNameTaken('ProductSizes', 'ProductSizeName', NULL, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductSizes (SupplierID) VALUES (SupplierID);
    SET ProductSizeID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductSizes', ProductSizeID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE UpdateProductSize(IN ProductSizeID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductSizes s WHERE s.ProductSizeID = ProductSizeID) THEN
    SET RETURN_VALUE = 0;
  ELSEIF ProductAttributeNameTaken('ProductSizes', 'ProductSizeName', ProductSizeID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    CALL SaveProductAttributeTranslations('ProductSizes', ProductSizeID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductSize(IN ProductSizeID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductSizes s SET s.isDeleted = 1 WHERE s.ProductSizeID = ProductSizeID AND s.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- the sizes of the products of the given products' batches (a product without a batch stands alone)
CREATE PROCEDURE GetProductBatchSizes(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN ProductIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBatchProducts;
  CREATE TEMPORARY TABLE tmpBatchProducts AS
  SELECT DISTINCT p.ProductID, p.ProductIdManual, p.SupplierID, p.ImageName, p.StockBalance
  FROM JSON_TABLE(ProductIDs, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j
  JOIN Products b ON b.ProductID = j.ProductID
  JOIN Products p ON p.ProductID = b.ProductID OR p.ProductBatchID = b.ProductBatchID
  WHERE CustomerID IS NULL OR p.ProductID = b.ProductID
     OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1);
  SELECT bp.ProductID, bp.ProductIdManual, bp.SupplierID, IFNULL(bp.ImageName, '') AS ImageName, ps.ProductSizeID, ps.MOQ,
         bp.StockBalance AS TotalStockBalance, ProductAttributeName('ProductSizes', ps.ProductSizeID, 'ProductSizeName', LanguageCode) AS SizeName
  FROM tmpBatchProducts bp JOIN Products_ProductSizes ps ON ps.ProductID = bp.ProductID
  ORDER BY SizeName;
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ps.ProductSizeID,
         ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', LanguageCode) AS FutureStockName
  FROM Products_ProductSizes ps JOIN ProductFutureStocks fs ON fs.ProductID = ps.ProductID
  WHERE ps.ProductID IN (SELECT x.ProductID FROM tmpBatchProducts x);
  SET RETURN_VALUE = 0;
END //

-- ---------------------------------------------------------------- colours

-- true when a product of the customer's web shop has the colour or one of its child colours (on the web shop itself: a published
-- product that the user may see)
CREATE FUNCTION ProductColorOnWebshop(pProductColorID INT, pCustomerID INT, pUserID INT, pIsWebshop BOOLEAN) RETURNS BOOLEAN
RETURN EXISTS (SELECT 1 FROM Products_ProductColors pc JOIN ProductColors c ON c.ProductColorID = pc.ProductColorID
               JOIN Customers_Products cp ON cp.ProductID = pc.ProductID AND cp.CustomerID = pCustomerID
               WHERE (c.ProductColorID = pProductColorID OR c.ParentColorID = pProductColorID)
                 AND (IFNULL(pIsWebshop, 0) = 0 OR cp.IsPublished = 1) AND ProductVisibleToUser(pc.ProductID, pCustomerID, pUserID, pIsWebshop)) //

CREATE PROCEDURE GetProductColors(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN CustomerID INT, IN ProductID INT, IN UserID INT, IN OnlyParentColors BOOLEAN,
  IN IsWebshop BOOLEAN, IN IncludeDeleted BOOLEAN, IN ProductColorID INT, IN ChildColors BOOLEAN, IN ColorName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpColors;
  CREATE TEMPORARY TABLE tmpColors AS
  SELECT c.ProductColorID, c.SupplierID, c.ParentColorID, c.ColorCode, su.Name AS SupplierName,
         ProductAttributeName('ProductColors', c.ParentColorID, 'ProductColorName', LanguageCode) AS ParentColorName
  FROM ProductColors c LEFT JOIN Suppliers su ON su.SupplierID = c.SupplierID
  WHERE (ProductColorID IS NULL OR (IFNULL(ChildColors, 0) = 1 AND c.ParentColorID = ProductColorID) OR (IFNULL(ChildColors, 0) = 0 AND c.ProductColorID = ProductColorID))
    AND (SupplierID IS NULL OR c.SupplierID = SupplierID)
    AND (ProductID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductColors pc WHERE pc.ProductID = ProductID AND pc.ProductColorID = c.ProductColorID))
    AND (IFNULL(OnlyParentColors, 0) = 0 OR c.ParentColorID IS NULL)
    AND (CustomerID IS NULL OR ProductColorOnWebshop(c.ProductColorID, CustomerID, UserID, IsWebshop))
    AND (IFNULL(IncludeDeleted, 0) = 1 OR c.isDeleted = 0)
    AND (ColorName IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductColors' AND t.ObjectID = c.ProductColorID
                                      AND t.PropertyName = 'ProductColorName' AND t.PropertyValue LIKE CONCAT('%', ColorName, '%')));
  SELECT x.ProductColorID, x.SupplierID, x.ParentColorID, x.ColorCode, x.SupplierName, x.ParentColorName FROM tmpColors x;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductColors' AND t.ObjectID IN (SELECT x.ProductColorID FROM tmpColors x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductColorsWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN CustomerID INT, IN ProductID INT, IN UserID INT, IN OnlyParentColors BOOLEAN,
  IN IsWebshop BOOLEAN, IN ProductColorID INT, IN ChildColors BOOLEAN, IN PageSize INT, IN PageIndex INT, IN ShowAllColors BOOLEAN, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DROP TEMPORARY TABLE IF EXISTS tmpColors;
  CREATE TEMPORARY TABLE tmpColors AS
  SELECT c.ProductColorID, c.SupplierID, c.ParentColorID, c.ColorCode, su.Name AS SupplierName,
         ProductAttributeName('ProductColors', c.ParentColorID, 'ProductColorName', LanguageCode) AS ParentColorName, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductColors c LEFT JOIN Suppliers su ON su.SupplierID = c.SupplierID
  WHERE (ProductColorID IS NULL OR (IFNULL(ChildColors, 0) = 1 AND c.ParentColorID = ProductColorID) OR (IFNULL(ChildColors, 0) = 0 AND c.ProductColorID = ProductColorID))
    AND (SupplierID IS NULL OR c.SupplierID = SupplierID)
    AND (ProductID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductColors pc WHERE pc.ProductID = ProductID AND pc.ProductColorID = c.ProductColorID))
    AND (IFNULL(OnlyParentColors, 0) = 0 OR c.ParentColorID IS NULL)
    AND (CustomerID IS NULL OR IFNULL(ShowAllColors, 0) = 1 OR ProductColorOnWebshop(c.ProductColorID, CustomerID, UserID, IsWebshop))
    AND c.isDeleted = 0
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductColors' AND t.ObjectID = c.ProductColorID
                                 AND t.PropertyName = 'ProductColorName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY ParentColorName, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', LanguageCode), c.ProductColorID
  LIMIT vOffset, vLimit;
  SELECT x.ProductColorID, x.SupplierID, x.ParentColorID, x.ColorCode, x.SupplierName, x.ParentColorName, x.TotalItemsCount FROM tmpColors x;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductColors' AND t.ObjectID IN (SELECT x.ProductColorID FROM tmpColors x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductColor(IN ColorCode VARCHAR(255), IN SupplierID INT, IN ParentColorID INT, IN TranslationsTableParameter LONGTEXT,
  OUT ProductColorID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductAttributeNameTaken('ProductColors', 'ProductColorName', NULL, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSEIF EXISTS (SELECT 1 FROM ProductColors c WHERE c.ColorCode = ColorCode AND c.SupplierID <=> SupplierID AND c.isDeleted = 0) THEN
    SET RETURN_VALUE = 3;
  ELSE
    INSERT INTO ProductColors (ColorCode, SupplierID, ParentColorID) VALUES (ColorCode, SupplierID, ParentColorID);
    SET ProductColorID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductColors', ProductColorID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE UpdateProductColor(IN ProductColorID INT, IN ColorCode VARCHAR(255), IN ParentColorID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductColors c WHERE c.ProductColorID = ProductColorID) THEN
    SET RETURN_VALUE = 0;
  ELSEIF ProductAttributeNameTaken('ProductColors', 'ProductColorName', ProductColorID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSEIF EXISTS (SELECT 1 FROM ProductColors c JOIN ProductColors o ON o.ProductColorID = ProductColorID
                 WHERE c.ColorCode = ColorCode AND c.SupplierID <=> o.SupplierID AND c.isDeleted = 0 AND c.ProductColorID <> ProductColorID) THEN
    SET RETURN_VALUE = 3;
  ELSE
    UPDATE ProductColors c SET c.ColorCode = ColorCode, c.ParentColorID = ParentColorID WHERE c.ProductColorID = ProductColorID;
    CALL SaveProductAttributeTranslations('ProductColors', ProductColorID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductColor(IN ProductColorID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM ProductColors c WHERE c.ParentColorID = ProductColorID AND c.isDeleted = 0) THEN
    SET RETURN_VALUE = 0;
  ELSE
    UPDATE ProductColors c SET c.isDeleted = 1 WHERE c.ProductColorID = ProductColorID AND c.isDeleted = 0;
    SET RETURN_VALUE = ROW_COUNT();
  END IF;
END //

CREATE PROCEDURE GetProductColorIDBySupplierColorID(IN SupplierID INT, IN SupplierColorID VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = IFNULL((SELECT MIN(c.ProductColorID) FROM ProductColors c
                             WHERE c.SupplierID = SupplierID AND c.SupplierColorID = SupplierColorID AND c.isDeleted = 0), 0);
END //

-- the colours of the products that match the search, with the range of their prices (in the currency asked for) for the price slider:
-- the range is of the products that match all but the price, the colours of those whose price is in the range asked for
CREATE PROCEDURE GetSearchColors(IN LanguageCode VARCHAR(10), IN ProductName VARCHAR(255), IN ProductMaterial VARCHAR(255), IN CurrencyID INT, IN CategoryID INT,
  IN Quantity INT, IN PriceFrom DECIMAL(18,4), IN PriceTo DECIMAL(18,4), IN DeliveryDate DATETIME, IN ColorID INT, IN CustomerID INT, IN FirstSubcategoryRule BOOLEAN,
  IN MinimumSupplierQualityLevel INT, IN ShowPricesIncludingLogoType INT, IN UserID INT, IN IsWebshop BOOLEAN, IN ProductTagIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSliderMin DECIMAL(18,4);
  DECLARE vSliderMax DECIMAL(18,4);
  DECLARE vCurrencyID INT DEFAULT IFNULL(CurrencyID, (SELECT MIN(c.CurrencyID) FROM Currencies c WHERE c.IsDefault = 1));
  -- unread: ShowPricesIncludingLogoType (the slider spans the products' own prices; the C# adds print prices to a preview's prices itself)
  DROP TEMPORARY TABLE IF EXISTS tmpSearchProducts;
  CREATE TEMPORARY TABLE tmpSearchProducts AS
  SELECT x.ProductID, MIN(x.Price) AS MinPrice, MAX(x.Price) AS MaxPrice,
         MAX(x.Price >= IFNULL(PriceFrom, 0) AND (PriceTo IS NULL OR x.Price <= PriceTo)) AS HasPriceInRange FROM (
    SELECT p.ProductID, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) AS Price
    FROM Products p
    LEFT JOIN ProductPrices pr ON pr.ProductID = p.ProductID AND (Quantity IS NULL OR Quantity BETWEEN pr.MinimumQuantity AND pr.MaximumQuantity)
    WHERE p.isDeleted = 0 AND IFNULL(p.VisibleDate <= NOW(), 1)
      AND (ProductName IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'Products' AND t.ObjectID = p.ProductID
                                          AND t.PropertyName = 'ProductName' AND t.PropertyValue LIKE CONCAT('%', ProductName, '%')))
      AND (ProductMaterial IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'Products' AND t.ObjectID = p.ProductID
                                              AND t.PropertyName = 'Material' AND t.PropertyValue LIKE CONCAT('%', ProductMaterial, '%')))
      AND (CategoryID IS NULL OR EXISTS (SELECT 1 FROM Products_Categories pc JOIN Categories c ON c.CategoryID = pc.CategoryID WHERE pc.ProductID = p.ProductID
           AND (pc.CategoryID = CategoryID OR IFNULL(FirstSubcategoryRule, 0) = 1 AND c.ParentID = CategoryID)))
      AND (ColorID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductColors ppc WHERE ppc.ProductID = p.ProductID AND ppc.ProductColorID = ColorID))
      AND (DeliveryDate IS NULL OR CURDATE() + INTERVAL p.DeliveryWeeksTo WEEK <= DeliveryDate
           OR EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductID = p.ProductID AND pl.isDeleted = 0 AND pl.ProductionDate > NOW() AND pl.DeliveryDate <= DeliveryDate))
      AND (CustomerID IS NULL OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1))
      AND (MinimumSupplierQualityLevel IS NULL OR EXISTS (SELECT 1 FROM Suppliers su WHERE su.SupplierID = p.SupplierID AND su.QualityLevel >= MinimumSupplierQualityLevel))
      AND ProductVisibleToUser(p.ProductID, CustomerID, UserID, IsWebshop)
      AND (ProductTagIDs IS NULL OR EXISTS (SELECT 1 FROM Products_ProductTags ppt
                                            JOIN JSON_TABLE(ProductTagIDs, '$[*]' COLUMNS(ProductTagID INT PATH '$.ProductTagID')) j ON j.ProductTagID = ppt.ProductTagID
                                            WHERE ppt.ProductID = p.ProductID))
  ) x
  GROUP BY x.ProductID;
  SELECT MIN(x.MinPrice), MAX(x.MaxPrice) INTO vSliderMin, vSliderMax FROM tmpSearchProducts x;
  SELECT DISTINCT c.ProductColorID, c.ColorCode, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', LanguageCode) AS ColorName,
         vSliderMin AS SliderMinPrice, vSliderMax AS SliderMaxPrice
  FROM ProductColors c
  JOIN Products_ProductColors pc ON pc.ProductColorID = c.ProductColorID
  JOIN tmpSearchProducts x ON x.ProductID = pc.ProductID
  WHERE c.isDeleted = 0
    AND (PriceFrom IS NULL AND PriceTo IS NULL OR x.HasPriceInRange = 1)
  ORDER BY ColorName;
  DROP TEMPORARY TABLE tmpSearchProducts;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductBatchColors(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN ProductIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBatchProducts;
  CREATE TEMPORARY TABLE tmpBatchProducts AS
  SELECT DISTINCT p.ProductID, p.ProductIdManual, p.SupplierID, p.ImageName, p.StockBalance
  FROM JSON_TABLE(ProductIDs, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j
  JOIN Products b ON b.ProductID = j.ProductID
  JOIN Products p ON p.ProductID = b.ProductID OR p.ProductBatchID = b.ProductBatchID
  WHERE CustomerID IS NULL OR p.ProductID = b.ProductID
     OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1);
  SELECT bp.ProductID, bp.ProductIdManual, bp.SupplierID, IFNULL(bp.ImageName, '') AS ImageName, pc.ProductColorID, pc.MOQ, c.ColorCode, c.ParentColorID,
         ProductAttributeName('ProductColors', pc.ProductColorID, 'ProductColorName', LanguageCode) AS ColorName, bp.StockBalance AS TotalStockBalance
  FROM tmpBatchProducts bp
  JOIN Products_ProductColors pc ON pc.ProductID = bp.ProductID
  JOIN ProductColors c ON c.ProductColorID = pc.ProductColorID
  ORDER BY ColorName;
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, pc.ProductColorID,
         ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', LanguageCode) AS FutureStockName
  FROM Products_ProductColors pc JOIN ProductFutureStocks fs ON fs.ProductID = pc.ProductID
  WHERE pc.ProductID IN (SELECT x.ProductID FROM tmpBatchProducts x);
  SELECT pc.ProductColorID, p.ProductID, p.ProductIdManual, p.SupplierID, IFNULL(p.ImageName, '') AS ImageName, ps.ProductSizeID, ps.MOQ, p.StockBalance,
         ProductAttributeName('ProductSizes', ps.ProductSizeID, 'ProductSizeName', LanguageCode) AS SizeName
  FROM Products_ProductColors pc
  JOIN Products p ON p.ProductID = pc.ProductID
  JOIN Products_ProductSizes ps ON ps.ProductID = pc.ProductID
  WHERE pc.ProductID IN (SELECT x.ProductID FROM tmpBatchProducts x);
  SET RETURN_VALUE = 0;
END //

-- ---------------------------------------------------------------- properties and their options

CREATE PROCEDURE GetProductPropertiesWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN ProductID INT, IN IncludeDeleted BOOLEAN, IN PageSize INT,
  IN PageIndex INT, IN ProductPropertyID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DROP TEMPORARY TABLE IF EXISTS tmpProperties;
  CREATE TEMPORARY TABLE tmpProperties AS
  SELECT pp.ProductPropertyID, pp.SupplierID, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductProperties pp
  WHERE (ProductPropertyID IS NULL OR pp.ProductPropertyID = ProductPropertyID)
    AND (SupplierID IS NULL OR pp.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR pp.isDeleted = 0)
    AND (ProductID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductOptions po JOIN ProductOptions o ON o.ProductOptionID = po.ProductOptionID
                                      WHERE po.ProductID = ProductID AND o.ProductPropertyID = pp.ProductPropertyID))
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductProperties' AND t.ObjectID = pp.ProductPropertyID
                                 AND t.PropertyName = 'PropertyName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY ProductAttributeName('ProductProperties', pp.ProductPropertyID, 'PropertyName', LanguageCode), pp.ProductPropertyID
  LIMIT vOffset, vLimit;
  SELECT x.ProductPropertyID, x.SupplierID, x.TotalItemsCount FROM tmpProperties x;
  SELECT o.ProductOptionID, o.ProductPropertyID
  FROM ProductOptions o
  WHERE o.isDeleted = 0 AND o.ProductPropertyID IN (SELECT x.ProductPropertyID FROM tmpProperties x)
    AND (ProductID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductOptions po WHERE po.ProductID = ProductID AND po.ProductOptionID = o.ProductOptionID))
  ORDER BY o.ProductOptionID;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue, o.ProductPropertyID
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID JOIN ProductOptions o ON o.ProductOptionID = t.ObjectID
  WHERE t.ObjectType = 'ProductOptions' AND o.ProductPropertyID IN (SELECT x.ProductPropertyID FROM tmpProperties x);
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductProperties' AND t.ObjectID IN (SELECT x.ProductPropertyID FROM tmpProperties x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductProperties(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN ProductID INT, IN IncludeDeleted BOOLEAN, IN ProductPropertyID INT,
  IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  CALL GetProductPropertiesWithPagination(LanguageCode, SupplierID, ProductID, IncludeDeleted, NULL, NULL, ProductPropertyID, Name, RETURN_VALUE);
END //

-- Writes the property's options: insert makes the option with the translations of its UID, update rewrites them, delete marks the option deleted.
CREATE PROCEDURE SaveProductPropertyOptions(IN pProductPropertyID INT, IN pOptions LONGTEXT, IN pOptionsTranslations LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vDone BOOLEAN DEFAULT 0;
  DECLARE vOptionID INT;
  DECLARE vUID VARCHAR(50);
  DECLARE vAction VARCHAR(20);
  DECLARE cur CURSOR FOR
    SELECT j.ProductOptionID, j.UID, j.Act
    FROM JSON_TABLE(pOptions, '$[*]' COLUMNS(ProductOptionID INT PATH '$.ProductOptionID', UID VARCHAR(50) PATH '$.UID', Act VARCHAR(20) PATH '$.Action')) j;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET vDone = 1;
  OPEN cur;
  optionLoop: LOOP
    FETCH cur INTO vOptionID, vUID, vAction;
    IF vDone THEN LEAVE optionLoop; END IF;
    IF vAction = 'insert' THEN
      INSERT INTO ProductOptions (ProductPropertyID) VALUES (pProductPropertyID);
      CALL SaveProductAttributeTranslations('ProductOptions', LAST_INSERT_ID(), pOptionsTranslations, vUID, @rv);
    ELSEIF vAction = 'update' THEN
      CALL SaveProductAttributeTranslations('ProductOptions', vOptionID, pOptionsTranslations, vUID, @rv);
    ELSEIF vAction = 'delete' THEN
      UPDATE ProductOptions o SET o.isDeleted = 1 WHERE o.ProductOptionID = vOptionID AND o.ProductPropertyID = pProductPropertyID;
    END IF;
  END LOOP;
  CLOSE cur;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductProperty(IN SupplierID INT, IN ProductOptionsTableParameter LONGTEXT, IN ProductOptionsTranslationsTableParameter LONGTEXT,
  IN TranslationsTableParameter LONGTEXT, OUT ProductPropertyID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductAttributeNameTaken('ProductProperties', 'PropertyName', NULL, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductProperties (SupplierID) VALUES (SupplierID);
    SET ProductPropertyID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductProperties', ProductPropertyID, TranslationsTableParameter, NULL, @rv);
    CALL SaveProductPropertyOptions(ProductPropertyID, ProductOptionsTableParameter, ProductOptionsTranslationsTableParameter, @rv);
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE UpdateProductProperty(IN ProductPropertyID INT, IN ProductOptionsTableParameter LONGTEXT, IN ProductOptionsTranslationsTableParameter LONGTEXT,
  IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductProperties pp WHERE pp.ProductPropertyID = ProductPropertyID) THEN
    SET RETURN_VALUE = 0;
  ELSEIF ProductAttributeNameTaken('ProductProperties', 'PropertyName', ProductPropertyID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    CALL SaveProductAttributeTranslations('ProductProperties', ProductPropertyID, TranslationsTableParameter, NULL, @rv);
    CALL SaveProductPropertyOptions(ProductPropertyID, ProductOptionsTableParameter, ProductOptionsTranslationsTableParameter, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductProperty(IN ProductPropertyID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductProperties pp SET pp.isDeleted = 1 WHERE pp.ProductPropertyID = ProductPropertyID AND pp.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- ---------------------------------------------------------------- tags and their groups

-- True when another group of the customer (or another tag of the group) already has one of the given names.
CREATE FUNCTION ProductTagNameTaken(pObjectType VARCHAR(50), pPropertyName VARCHAR(50), pObjectID INT, pOwnerID INT, pTranslations LONGTEXT) RETURNS BOOLEAN
BEGIN
  DECLARE vTaken BOOLEAN DEFAULT 0;
  SELECT EXISTS (
    SELECT 1
    FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
         PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue VARCHAR(4000) PATH '$.PropertyValue', Act VARCHAR(20) PATH '$.Action')) j
    LEFT JOIN Languages l ON l.Code = j.LanguageCode
    JOIN Translations t ON t.ObjectType = pObjectType AND t.PropertyName = pPropertyName
      AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND t.PropertyValue = j.PropertyValue AND t.ObjectID <> IFNULL(pObjectID, 0)
    LEFT JOIN ProductTagsGroups g ON pObjectType = 'ProductTagsGroups' AND g.ProductTagsGroupID = t.ObjectID
    LEFT JOIN ProductTags pt ON pObjectType = 'ProductTags' AND pt.ProductTagID = t.ObjectID
    WHERE j.PropertyName = pPropertyName AND j.Act IN ('insert', 'update') AND IFNULL(g.CustomerID, pt.ProductTagsGroupID) = pOwnerID) INTO vTaken;
  RETURN vTaken;
END //

CREATE PROCEDURE GetProductTagsGroups(IN CustomerID INT, IN ProductTagsGroupID INT, IN ProductIdManual VARCHAR(50), IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpGroups;
  CREATE TEMPORARY TABLE tmpGroups AS
  SELECT g.ProductTagsGroupID, g.CustomerID, g.SortOrder, c.Name AS CustomerName
  FROM ProductTagsGroups g LEFT JOIN Customers c ON c.CustomerID = g.CustomerID
  WHERE (CustomerID IS NULL OR g.CustomerID = CustomerID) AND (ProductTagsGroupID IS NULL OR g.ProductTagsGroupID = ProductTagsGroupID)
  ORDER BY g.SortOrder, g.ProductTagsGroupID;
  SELECT x.ProductTagsGroupID, x.CustomerID, x.SortOrder, x.CustomerName FROM tmpGroups x;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductTagsGroups' AND t.ObjectID IN (SELECT x.ProductTagsGroupID FROM tmpGroups x);
  SELECT pt.ProductTagID, pt.ProductTagsGroupID, pt.SortOrder
  FROM ProductTags pt WHERE pt.ProductTagsGroupID IN (SELECT x.ProductTagsGroupID FROM tmpGroups x)
  ORDER BY pt.SortOrder, pt.ProductTagID;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue, pt.ProductTagsGroupID
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID JOIN ProductTags pt ON pt.ProductTagID = t.ObjectID
  WHERE t.ObjectType = 'ProductTags' AND pt.ProductTagsGroupID IN (SELECT x.ProductTagsGroupID FROM tmpGroups x);
  SELECT pt.ProductTagsGroupID, ppt.ProductTagID, p.ProductID, p.ProductIdManual, ProductAttributeName('Products', p.ProductID, 'ProductName', LanguageCode) AS ProductName
  FROM Products_ProductTags ppt JOIN ProductTags pt ON pt.ProductTagID = ppt.ProductTagID JOIN Products p ON p.ProductID = ppt.ProductID
  WHERE pt.ProductTagsGroupID IN (SELECT x.ProductTagsGroupID FROM tmpGroups x) AND (ProductIdManual IS NULL OR p.ProductIdManual = ProductIdManual);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetWebshopProductTagsGroups(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT g.ProductTagsGroupID, ProductAttributeName('ProductTagsGroups', g.ProductTagsGroupID, 'ProductTagsGroupName', LanguageCode) AS Name
  FROM ProductTagsGroups g WHERE g.CustomerID = CustomerID
  ORDER BY g.SortOrder, g.ProductTagsGroupID;
  SELECT pt.ProductTagID, pt.ProductTagsGroupID, ProductAttributeName('ProductTags', pt.ProductTagID, 'ProductTagName', LanguageCode) AS Name
  FROM ProductTags pt JOIN ProductTagsGroups g ON g.ProductTagsGroupID = pt.ProductTagsGroupID
  WHERE g.CustomerID = CustomerID
  ORDER BY pt.SortOrder, pt.ProductTagID;
  SELECT pt.ProductTagsGroupID, ppt.ProductTagID, ppt.ProductID
  FROM Products_ProductTags ppt JOIN ProductTags pt ON pt.ProductTagID = ppt.ProductTagID JOIN ProductTagsGroups g ON g.ProductTagsGroupID = pt.ProductTagsGroupID
  WHERE g.CustomerID = CustomerID AND ProductVisibleToUser(ppt.ProductID, CustomerID, UserID, 1);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductTagsGroup(IN CustomerID INT, IN TranslationsTableParameter LONGTEXT, OUT ProductTagsGroupID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductTagNameTaken('ProductTagsGroups', 'ProductTagsGroupName', NULL, CustomerID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductTagsGroups (CustomerID, SortOrder)
    SELECT CustomerID, IFNULL(MAX(g.SortOrder), 0) + 1 FROM ProductTagsGroups g WHERE g.CustomerID = CustomerID;
    SET ProductTagsGroupID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductTagsGroups', ProductTagsGroupID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE UpdateProductTagsGroup(IN ProductTagsGroupID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCustomerID INT DEFAULT (SELECT g.CustomerID FROM ProductTagsGroups g WHERE g.ProductTagsGroupID = ProductTagsGroupID);
  IF vCustomerID IS NULL THEN
    SET RETURN_VALUE = 3;
  ELSEIF ProductTagNameTaken('ProductTagsGroups', 'ProductTagsGroupName', ProductTagsGroupID, vCustomerID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    CALL SaveProductAttributeTranslations('ProductTagsGroups', ProductTagsGroupID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductTagsGroup(IN ProductTagsGroupID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE ppt FROM Products_ProductTags ppt JOIN ProductTags pt ON pt.ProductTagID = ppt.ProductTagID WHERE pt.ProductTagsGroupID = ProductTagsGroupID;
  DELETE t FROM Translations t JOIN ProductTags pt ON pt.ProductTagID = t.ObjectID WHERE t.ObjectType = 'ProductTags' AND pt.ProductTagsGroupID = ProductTagsGroupID;
  DELETE pt FROM ProductTags pt WHERE pt.ProductTagsGroupID = ProductTagsGroupID;
  DELETE t FROM Translations t WHERE t.ObjectType = 'ProductTagsGroups' AND t.ObjectID = ProductTagsGroupID;
  DELETE g FROM ProductTagsGroups g WHERE g.ProductTagsGroupID = ProductTagsGroupID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE CreateProductTag(IN ProductTagsGroupID INT, IN TranslationsTableParameter LONGTEXT, OUT ProductTagID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductTagNameTaken('ProductTags', 'ProductTagName', NULL, ProductTagsGroupID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductTags (ProductTagsGroupID, SortOrder)
    SELECT ProductTagsGroupID, IFNULL(MAX(pt.SortOrder), 0) + 1 FROM ProductTags pt WHERE pt.ProductTagsGroupID = ProductTagsGroupID;
    SET ProductTagID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductTags', ProductTagID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE UpdateProductTag(IN ProductTagID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vGroupID INT DEFAULT (SELECT pt.ProductTagsGroupID FROM ProductTags pt WHERE pt.ProductTagID = ProductTagID);
  IF vGroupID IS NULL THEN
    SET RETURN_VALUE = 3;
  ELSEIF ProductTagNameTaken('ProductTags', 'ProductTagName', ProductTagID, vGroupID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    CALL SaveProductAttributeTranslations('ProductTags', ProductTagID, TranslationsTableParameter, NULL, @rv);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductTag(IN ProductTagID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE ppt FROM Products_ProductTags ppt WHERE ppt.ProductTagID = ProductTagID;
  DELETE t FROM Translations t WHERE t.ObjectType = 'ProductTags' AND t.ObjectID = ProductTagID;
  DELETE pt FROM ProductTags pt WHERE pt.ProductTagID = ProductTagID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- a product of a batch brings the other products of its batch along when asked
CREATE PROCEDURE AddProductTagToProduct(IN ProductTagID INT, IN ProductID INT, IN AddBatchProducts BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Products_ProductTags (ProductTagID, ProductID)
  SELECT ProductTagID, p.ProductID FROM Products p WHERE p.ProductID = ProductID AND EXISTS (SELECT 1 FROM ProductTags pt WHERE pt.ProductTagID = ProductTagID);
  SET RETURN_VALUE = ROW_COUNT();
  IF RETURN_VALUE > 0 AND IFNULL(AddBatchProducts, 0) = 1 THEN
    INSERT IGNORE INTO Products_ProductTags (ProductTagID, ProductID)
    SELECT ProductTagID, s.ProductID FROM Products p JOIN Products s ON s.ProductBatchID = p.ProductBatchID WHERE p.ProductID = ProductID;
  END IF;
END //

CREATE PROCEDURE RemoveProductTagFromProduct(IN ProductTagID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE ppt FROM Products_ProductTags ppt WHERE ppt.ProductTagID = ProductTagID AND ppt.ProductID = ProductID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- ---------------------------------------------------------------- roles

CREATE PROCEDURE GetProductRoles(IN CustomerID INT, IN ProductRoleID INT, IN ProductIdManual VARCHAR(50), IN DistributorUserID INT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpRoles;
  CREATE TEMPORARY TABLE tmpRoles AS
  SELECT r.ProductRoleID, r.CustomerID, r.Name, c.Name AS CustomerName
  FROM ProductRoles r LEFT JOIN Customers c ON c.CustomerID = r.CustomerID
  WHERE (CustomerID IS NULL OR r.CustomerID = CustomerID) AND (ProductRoleID IS NULL OR r.ProductRoleID = ProductRoleID)
    AND (DistributorUserID IS NULL OR EXISTS (SELECT 1 FROM Users_ProductRoles ur WHERE ur.ProductRoleID = r.ProductRoleID AND ur.UserID = DistributorUserID))
  ORDER BY r.Name;
  SELECT x.ProductRoleID, x.CustomerID, x.Name, x.CustomerName FROM tmpRoles x;
  SELECT pr.ProductRoleID, p.ProductID, p.ProductIdManual, ProductAttributeName('Products', p.ProductID, 'ProductName', 'en') AS ProductName
  FROM Products_ProductRoles pr JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductRoleID IN (SELECT x.ProductRoleID FROM tmpRoles x) AND (ProductIdManual IS NULL OR p.ProductIdManual = ProductIdManual);
  SELECT ur.ProductRoleID, u.UserID, u.Username, u.Name AS NameOfUser
  FROM Users_ProductRoles ur JOIN Users u ON u.UserID = ur.UserID
  WHERE ur.ProductRoleID IN (SELECT x.ProductRoleID FROM tmpRoles x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductRole(IN CustomerID INT, IN Name VARCHAR(100), OUT ProductRoleID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductRoles (CustomerID, Name) VALUES (CustomerID, Name);
  SET ProductRoleID = LAST_INSERT_ID();
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateProductRole(IN ProductRoleID INT, IN Name VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM ProductRoles r WHERE r.ProductRoleID = ProductRoleID) THEN
    UPDATE ProductRoles r SET r.Name = Name WHERE r.ProductRoleID = ProductRoleID;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductRole(IN ProductRoleID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE pr FROM Products_ProductRoles pr WHERE pr.ProductRoleID = ProductRoleID;
  DELETE ur FROM Users_ProductRoles ur WHERE ur.ProductRoleID = ProductRoleID;
  DELETE br FROM BillboardAds_ProductRoles br WHERE br.ProductRoleID = ProductRoleID;
  DELETE r FROM ProductRoles r WHERE r.ProductRoleID = ProductRoleID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AddProductRoleToProduct(IN ProductRoleID INT, IN ProductID INT, IN AddBatchProducts BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Products_ProductRoles (ProductRoleID, ProductID)
  SELECT ProductRoleID, p.ProductID FROM Products p WHERE p.ProductID = ProductID AND EXISTS (SELECT 1 FROM ProductRoles r WHERE r.ProductRoleID = ProductRoleID);
  SET RETURN_VALUE = ROW_COUNT();
  IF RETURN_VALUE > 0 AND IFNULL(AddBatchProducts, 0) = 1 THEN
    INSERT IGNORE INTO Products_ProductRoles (ProductRoleID, ProductID)
    SELECT ProductRoleID, s.ProductID FROM Products p JOIN Products s ON s.ProductBatchID = p.ProductBatchID WHERE p.ProductID = ProductID;
  END IF;
END //

CREATE PROCEDURE RemoveProductRoleFromProduct(IN ProductRoleID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE pr FROM Products_ProductRoles pr WHERE pr.ProductRoleID = ProductRoleID AND pr.ProductID = ProductID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- answers 0 when the user got the role (as SQL Server's default return value), 1 when the role or the user is unknown
CREATE PROCEDURE AddProductRoleToUser(IN ProductRoleID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Users_ProductRoles (ProductRoleID, UserID)
  SELECT ProductRoleID, u.UserID FROM Users u WHERE u.UserID = UserID AND EXISTS (SELECT 1 FROM ProductRoles r WHERE r.ProductRoleID = ProductRoleID);
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 0, 1);
END //

CREATE PROCEDURE RemoveProductRoleFromUser(IN ProductRoleID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE ur FROM Users_ProductRoles ur WHERE ur.ProductRoleID = ProductRoleID AND ur.UserID = UserID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AddProductRoleToBillboardAd(IN ProductRoleID INT, IN BillboardAdID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO BillboardAds_ProductRoles (ProductRoleID, BillboardAdID)
  SELECT r.ProductRoleID, BillboardAdID FROM ProductRoles r WHERE r.ProductRoleID = ProductRoleID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 0, 1);
END //

CREATE PROCEDURE RemoveProductRoleFromBillboardAd(IN ProductRoleID INT, IN BillboardAdID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE br FROM BillboardAds_ProductRoles br WHERE br.ProductRoleID = ProductRoleID AND br.BillboardAdID = BillboardAdID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- ---------------------------------------------------------------- groups

CREATE PROCEDURE GetProductGroups(IN PageSize INT, IN PageIndex INT, IN SupplierID INT, IN ProductID INT, IN ProductGroupID INT, IN ProductGroupName VARCHAR(100),
  IN ProductIdManual VARCHAR(50), IN ProductName VARCHAR(255), IN CustomerID INT, IN IncludChildShopGroups BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DROP TEMPORARY TABLE IF EXISTS tmpGroups;
  CREATE TEMPORARY TABLE tmpGroups AS
  SELECT g.ProductGroupID, g.Name, g.SupplierID,
         (SELECT COUNT(*) FROM Products p WHERE p.ProductGroupID = g.ProductGroupID) AS NumberOfProducts, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductGroups g
  WHERE (ProductGroupID IS NULL OR g.ProductGroupID = ProductGroupID)
    AND (SupplierID IS NULL OR g.SupplierID = SupplierID)
    AND (ProductGroupName IS NULL OR g.Name LIKE CONCAT('%', ProductGroupName, '%'))
    AND (ProductID IS NULL OR EXISTS (SELECT 1 FROM Products p WHERE p.ProductGroupID = g.ProductGroupID AND p.ProductID = ProductID))
    AND (ProductIdManual IS NULL OR EXISTS (SELECT 1 FROM Products p WHERE p.ProductGroupID = g.ProductGroupID AND p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%')))
    AND (ProductName IS NULL OR EXISTS (SELECT 1 FROM Products p JOIN Translations t ON t.ObjectType = 'Products' AND t.ObjectID = p.ProductID AND t.PropertyName = 'ProductName'
                                        WHERE p.ProductGroupID = g.ProductGroupID AND t.PropertyValue LIKE CONCAT('%', ProductName, '%')))
    AND (CustomerID IS NULL OR EXISTS (SELECT 1 FROM Products p JOIN Customers_Products cp ON cp.ProductID = p.ProductID LEFT JOIN Customers cc ON cc.CustomerID = cp.CustomerID
                                       WHERE p.ProductGroupID = g.ProductGroupID
                                         AND (cp.CustomerID = CustomerID OR IFNULL(IncludChildShopGroups, 0) = 1 AND cc.ParentCustomerID = CustomerID)))
  ORDER BY g.Name, g.ProductGroupID
  LIMIT vOffset, vLimit;
  SELECT x.ProductGroupID, x.Name, x.SupplierID, x.NumberOfProducts, x.TotalItemsCount FROM tmpGroups x;
  SELECT p.ProductGroupID, p.ProductID, p.ProductIdManual, ProductAttributeName('Products', p.ProductID, 'ProductName', 'en') AS ProductName,
         IFNULL(p.ImageName, '') AS ImageName, p.SupplierID, ProductAttributeName('Products', p.ProductID, 'ImageAlternativeText', 'en') AS ImageAlternativeText,
         p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.MinimumProductionOrder,
         prl.ProductionLineID AS PriorityProductProductionLineID, prl.DeliveryDate, ProductLineOrderedQuantity(prl.ProductionLineID) AS OrderedQuantity,
         CAST(IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductID = p.ProductID AND oi.isDeleted = 0), 0) AS INT) AS TotalOrderedQuantity
  FROM Products p
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  WHERE p.ProductGroupID IN (SELECT x.ProductGroupID FROM tmpGroups x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductGroup(IN Name VARCHAR(100), IN SupplierID INT, OUT ProductGroupID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductGroups (Name, SupplierID) VALUES (Name, SupplierID);
  SET ProductGroupID = LAST_INSERT_ID();
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateProductGroup(IN ProductGroupID INT, IN Name VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductGroups g SET g.Name = Name WHERE g.ProductGroupID = ProductGroupID;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE DeleteProductGroup(IN ProductGroupID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Products p WHERE p.ProductGroupID = ProductGroupID) THEN
    SET RETURN_VALUE = 2;
  ELSE
    DELETE g FROM ProductGroups g WHERE g.ProductGroupID = ProductGroupID;
    SET RETURN_VALUE = ROW_COUNT();
  END IF;
END //

CREATE PROCEDURE CheckIsProductInGroup(IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = (SELECT COUNT(*) FROM Products p WHERE p.ProductID = ProductID AND p.ProductGroupID IS NOT NULL);
END //

CREATE PROCEDURE AddProductToGroup(IN ProductGroupID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Products p SET p.ProductGroupID = ProductGroupID
  WHERE p.ProductID = ProductID AND EXISTS (SELECT 1 FROM ProductGroups g WHERE g.ProductGroupID = ProductGroupID);
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE RemoveProductFromGroup(IN ProductGroupID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductGroups g WHERE g.ProductGroupID = ProductGroupID) THEN
    SET RETURN_VALUE = 10;
  ELSEIF NOT EXISTS (SELECT 1 FROM Products p WHERE p.ProductID = ProductID) THEN
    SET RETURN_VALUE = 11;
  ELSEIF NOT EXISTS (SELECT 1 FROM Products p WHERE p.ProductID = ProductID AND p.ProductGroupID = ProductGroupID) THEN
    SET RETURN_VALUE = 12;
  ELSE
    UPDATE Products p SET p.ProductGroupID = NULL WHERE p.ProductID = ProductID;
    SET RETURN_VALUE = 1;
  END IF;
END //

-- ---------------------------------------------------------------- batches

CREATE PROCEDURE GetProductBatches(IN PageSize INT, IN PageIndex INT, IN SupplierID INT, IN ProductBatchID INT, IN ProductIdManual VARCHAR(50),
  IN BatchCode VARCHAR(50), IN CustomerID INT, IN IncludeDeleted BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DROP TEMPORARY TABLE IF EXISTS tmpBatches;
  CREATE TEMPORARY TABLE tmpBatches AS
  SELECT b.ProductBatchID, b.BatchCode, b.SupplierID, b.CustomerID, b.Name, c.Name AS CompanyName, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductBatches b LEFT JOIN Customers c ON c.CustomerID = b.CustomerID
  WHERE (ProductBatchID IS NULL OR b.ProductBatchID = ProductBatchID)
    AND (SupplierID IS NULL OR b.SupplierID = SupplierID)
    AND (CustomerID IS NULL OR b.CustomerID = CustomerID)
    AND (BatchCode IS NULL OR b.BatchCode LIKE CONCAT('%', BatchCode, '%'))
    AND (ProductIdManual IS NULL OR EXISTS (SELECT 1 FROM Products p WHERE p.ProductBatchID = b.ProductBatchID AND p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%')))
    AND (IFNULL(IncludeDeleted, 0) = 1 OR b.isDeleted = 0)
  ORDER BY b.BatchCode, b.ProductBatchID
  LIMIT vOffset, vLimit;
  SELECT x.ProductBatchID, x.BatchCode, x.SupplierID, x.CustomerID, x.Name, x.CompanyName, x.TotalItemsCount FROM tmpBatches x;
  SELECT p.ProductBatchID, p.ProductID, p.ProductIdManual, ProductAttributeName('Products', p.ProductID, 'ProductName', 'en') AS ProductName,
         IFNULL(p.ImageName, '') AS ImageName, p.SupplierID, ProductAttributeName('Products', p.ProductID, 'ImageAlternativeText', 'en') AS ImageAlternativeText
  FROM Products p
  WHERE p.ProductBatchID IN (SELECT x.ProductBatchID FROM tmpBatches x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductBatch(IN BatchCode VARCHAR(50), IN SupplierID INT, IN CustomerID INT, IN Name VARCHAR(255), OUT ProductBatchID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM ProductBatches b WHERE b.BatchCode = BatchCode AND b.isDeleted = 0) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductBatches (BatchCode, SupplierID, CustomerID, Name) VALUES (BatchCode, SupplierID, CustomerID, Name);
    SET ProductBatchID = LAST_INSERT_ID();
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE UpdateProductBatch(IN ProductBatchID INT, IN BatchCode VARCHAR(50), IN SupplierID INT, IN CustomerID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductBatches b WHERE b.ProductBatchID = ProductBatchID AND b.isDeleted = 0) THEN
    SET RETURN_VALUE = 0;
  ELSEIF EXISTS (SELECT 1 FROM ProductBatches b WHERE b.BatchCode = BatchCode AND b.isDeleted = 0 AND b.ProductBatchID <> ProductBatchID) THEN
    SET RETURN_VALUE = 2;
  ELSE
    UPDATE ProductBatches b SET b.BatchCode = BatchCode, b.SupplierID = SupplierID, b.CustomerID = CustomerID, b.Name = Name
    WHERE b.ProductBatchID = ProductBatchID;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductBatch(IN ProductBatchID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductBatches b SET b.isDeleted = 1 WHERE b.ProductBatchID = ProductBatchID AND b.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
  UPDATE Products p SET p.ProductBatchID = NULL WHERE p.ProductBatchID = ProductBatchID;
END //

-- 1 added; 2 the product is already in a batch; 3 it has more than one colour; 4 more than one size; 0 no such batch or product
CREATE PROCEDURE AddProductToProductBatch(IN ProductBatchID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Products p WHERE p.ProductID = ProductID AND p.ProductBatchID IS NOT NULL) THEN
    SET RETURN_VALUE = 2;
  ELSEIF (SELECT COUNT(*) FROM Products_ProductColors pc WHERE pc.ProductID = ProductID) > 1 THEN
    SET RETURN_VALUE = 3;
  ELSEIF (SELECT COUNT(*) FROM Products_ProductSizes ps WHERE ps.ProductID = ProductID) > 1 THEN
    SET RETURN_VALUE = 4;
  ELSE
    UPDATE Products p SET p.ProductBatchID = ProductBatchID
    WHERE p.ProductID = ProductID AND EXISTS (SELECT 1 FROM ProductBatches b WHERE b.ProductBatchID = ProductBatchID AND b.isDeleted = 0);
    SET RETURN_VALUE = ROW_COUNT();
  END IF;
END //

CREATE PROCEDURE RemoveProductFromProductBatch(IN ProductBatchID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductBatches b WHERE b.ProductBatchID = ProductBatchID AND b.isDeleted = 0) THEN
    SET RETURN_VALUE = 10;
  ELSEIF NOT EXISTS (SELECT 1 FROM Products p WHERE p.ProductID = ProductID) THEN
    SET RETURN_VALUE = 11;
  ELSEIF NOT EXISTS (SELECT 1 FROM Products p WHERE p.ProductID = ProductID AND p.ProductBatchID = ProductBatchID) THEN
    SET RETURN_VALUE = 12;
  ELSE
    UPDATE Products p SET p.ProductBatchID = NULL WHERE p.ProductID = ProductID;
    SET RETURN_VALUE = 1;
  END IF;
END //

-- ---------------------------------------------------------------- reviews

CREATE PROCEDURE GetProductReviews(IN ProductID INT, IN UserID INT, IN ProductReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT r.ProductReviewID, r.ProductID, r.UserID, u.Name AS UserName, r.`Rank`, r.Title, r.Comment, r.ReviewDate
  FROM ProductReviews r LEFT JOIN Users u ON u.UserID = r.UserID
  WHERE (ProductID IS NULL OR r.ProductID = ProductID) AND (UserID IS NULL OR r.UserID = UserID)
    AND (ProductReviewID IS NULL OR r.ProductReviewID = ProductReviewID)
  ORDER BY r.ReviewDate DESC, r.ProductReviewID DESC;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductReview(IN ProductID INT, IN UserID INT, IN `Rank` INT, IN Title VARCHAR(100), IN Comment LONGTEXT, OUT ProductReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductReviews (ProductID, UserID, `Rank`, Title, Comment, ReviewDate) VALUES (ProductID, UserID, `Rank`, Title, Comment, NOW());
  SET ProductReviewID = LAST_INSERT_ID();
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE DeleteProductReview(IN ProductReviewID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE r FROM ProductReviews r WHERE r.ProductReviewID = ProductReviewID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- ---------------------------------------------------------------- blocks

CREATE PROCEDURE GetProductBlocksOf(IN pLanguageCode VARCHAR(10), IN pCustomerID INT, IN pAdmin BOOLEAN, IN pProductBlockID INT, IN pPerBlock INT, IN pOffset INT,
  IN pCurrencyID INT, IN pFilterBatchProducts BOOLEAN, IN pUserID INT, IN pCampaignId INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCurrencyID INT DEFAULT pCurrencyID;
  DROP TEMPORARY TABLE IF EXISTS tmpBlocks;
  CREATE TEMPORARY TABLE tmpBlocks AS
  SELECT b.ProductBlockID, b.CustomerID, b.ImageName, b.VisibleFrom, b.IsVisible, b.VisibleTo, b.BlockColor, b.TextColor, b.SortOrder,
         (SELECT COUNT(*) FROM ProductBlocks_Products bp WHERE bp.ProductBlockID = b.ProductBlockID) AS NumberOfProducts, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductBlocks b
  WHERE (pCustomerID IS NULL OR b.CustomerID = pCustomerID) AND (pProductBlockID IS NULL OR b.ProductBlockID = pProductBlockID)
    AND (IFNULL(pAdmin, 0) = 1 OR (b.IsVisible = 1 AND (b.VisibleFrom IS NULL OR b.VisibleFrom <= NOW()) AND (b.VisibleTo IS NULL OR b.VisibleTo >= NOW())));
  DROP TEMPORARY TABLE IF EXISTS tmpBlockProducts;
  CREATE TEMPORARY TABLE tmpBlockProducts AS
  SELECT n.ProductBlockID, n.ProductID FROM (
    SELECT bp.ProductBlockID, bp.ProductID, ROW_NUMBER() OVER (PARTITION BY bp.ProductBlockID ORDER BY bp.ProductID) AS RowNumber
    FROM ProductBlocks_Products bp JOIN Products p ON p.ProductID = bp.ProductID
    WHERE bp.ProductBlockID IN (SELECT x.ProductBlockID FROM tmpBlocks x)
      AND (IFNULL(pFilterBatchProducts, 0) = 0 OR p.ProductBatchID IS NULL
           OR p.ProductID = (SELECT MIN(b.ProductID) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID AND b.isDeleted = 0))
      AND ProductVisibleToUser(p.ProductID, pCustomerID, pUserID, IFNULL(pAdmin, 0) = 0)
      AND (pCampaignId IS NULL OR EXISTS (SELECT 1 FROM CampaignProducts cp WHERE cp.CampaignId = pCampaignId AND cp.ProductId = p.ProductID))) n
  WHERE n.RowNumber > IFNULL(pOffset, 0) AND n.RowNumber <= IFNULL(pOffset, 0) + IFNULL(pPerBlock, 2147483647);

  SELECT x.ProductBlockID, x.CustomerID, x.ImageName, x.VisibleFrom, x.IsVisible, x.VisibleTo, x.BlockColor, x.TextColor, x.NumberOfProducts, x.TotalItemsCount
  FROM tmpBlocks x ORDER BY x.SortOrder, x.ProductBlockID;
  SELECT bp.ProductBlockID, p.ProductID, p.ProductIdManual, su.QualityLevel AS SupplierQualityLevel, p.ParentProductID, p.StockParentProductID,
         sp.DiscontinuedDate AS StockParentProductDiscontinuedDate,
         IFNULL(ProductText(p.ProductID, 'Products', pLanguageCode, 'ProductName', b.CustomerID), ProductAttributeName('Products', p.ProductID, 'ProductName', pLanguageCode)) AS ProductName,
         p.SupplierID, IFNULL(p.ImageName, '') AS ImageName, ProductAttributeName('Products', p.ProductID, 'ProductCardLabel', pLanguageCode) AS ProductCardLabel,
         ProductAttributeName('ProductUnits', p.ProductUnitID, 'ProductUnitName', pLanguageCode) AS ProductUnitName, cur.Code AS CurrencyCode,
         p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.isInternalStockProduct, p.StockBalance, prl.ProductionLineID AS PriorityProductProductionLineID,
         prl.ProductionDate, prl.DeliveryDate, ProductNearestDeliveryDate(p.ProductID) AS NearestDeliveryDate, ProductLineOrderedQuantity(prl.ProductionLineID) AS OrderedQuantity,
         p.TransportationOriginCountryCode, IFNULL(ProductAttributeName('Countries', co.CountryID, 'CountryName', pLanguageCode), co.Name) AS TransportationOriginCountryName, p.isMarketingProduct,
         IFNULL(p.BrandId, 0) AS BrandId, br.Name AS BrandName, pp.StockBalance AS ParentStockBalance, pp.OnStockFromDate AS ParentOnStockFromDate,
         ShoppingCart_TreatDeliveryWeeksAsDays(cu.CustomerID) AS TreatDeliveryWeeksAsDaysForISPs, p.ProductNewEndDate,
         IF(cp.ProductDiscountPercentage IS NULL, p.ProductDiscountEndDate, cp.ProductDiscountEndDate) AS ProductDiscountEndDate,
         IFNULL(cp.ProductDiscountPercentage, p.ProductDiscountPercentage) AS ProductDiscountPercentage, ProductVATToInclude(b.CustomerID) AS VATPercentage
  FROM tmpBlockProducts bp JOIN Products p ON p.ProductID = bp.ProductID JOIN ProductBlocks b ON b.ProductBlockID = bp.ProductBlockID
  LEFT JOIN Products pp ON pp.ProductID = IFNULL(p.ParentProductID, p.StockParentProductID)
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  LEFT JOIN Currencies cur ON cur.CurrencyID = IFNULL(vCurrencyID, p.CurrencyID)
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  LEFT JOIN Countries co ON co.Alpha2Code = p.TransportationOriginCountryCode
  LEFT JOIN Brands br ON br.BrandId = p.BrandId
  LEFT JOIN Customers cu ON cu.CustomerID = b.CustomerID
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = b.CustomerID;
  SELECT bp.ProductBlockID, pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity,
         ConvertAmount(b.CustomerID, o.CurrencyID, vCurrencyID, ShoppingCart_WithFees(b.CustomerID, o.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) AS Price, pr.isFixedPrice
  FROM tmpBlockProducts bp JOIN ProductBlocks b ON b.ProductBlockID = bp.ProductBlockID JOIN Products p ON p.ProductID = bp.ProductID
  JOIN ProductPrices pr ON pr.ProductID IN (p.ProductID, p.ParentProductID) JOIN Products o ON o.ProductID = pr.ProductID
  ORDER BY pr.ProductID, pr.MinimumQuantity;
  SELECT bp.ProductBlockID, f.ProductID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM tmpBlockProducts bp JOIN ProductBlocks b ON b.ProductBlockID = bp.ProductBlockID
  JOIN CustomerProductFixedLogos f ON f.ProductID = bp.ProductID AND f.CustomerID = b.CustomerID;
  SELECT pr.ProductID, ppp.ProductPriceID, ppp.LogoTypeID, ppp.NumberOfColors, ppp.LogoPositionID, ppp.LogoMaxAreaID,
         ConvertAmount(pCustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(pCustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price, ppp.isFixedLogo
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SELECT bp.ProductBlockID, lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
         ConvertAmount(b.CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(b.CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price, lp.isFixedPrice
  FROM tmpBlockProducts bp JOIN ProductBlocks b ON b.ProductBlockID = bp.ProductBlockID JOIN Products p ON p.ProductID = bp.ProductID
  JOIN ProductionLines pl ON pl.ProductID = bp.ProductID JOIN ProductionLinePrices lp ON lp.ProductionLineID = pl.ProductionLineID;
  SELECT lp.ProductionLineID, lpp.ProductionLinePriceID, lpp.LogoTypeID, lpp.NumberOfColors, lpp.LogoPositionID, lpp.LogoMaxAreaID,
         ConvertAmount(pCustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(pCustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price, lpp.isFixedLogo
  FROM ProductionLinePrintPrices lpp JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = lpp.ProductionLinePriceID
  JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID JOIN Products p ON p.ProductID = pl.ProductID
  WHERE pl.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductBlocks' AND t.ObjectID IN (SELECT x.ProductBlockID FROM tmpBlocks x);
  SELECT pc.ProductID, c.ProductColorID, c.ColorCode, c.ParentColorID, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', pLanguageCode) AS ProductColorName
  FROM Products_ProductColors pc JOIN ProductColors c ON c.ProductColorID = pc.ProductColorID
  WHERE pc.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', pLanguageCode) AS FutureStockName
  FROM ProductFutureStocks fs WHERE fs.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', pLanguageCode) AS FutureStockName
  FROM ProductFutureStocks fs JOIN Products p ON fs.ProductID IN (p.ParentProductID, p.StockParentProductID)
  WHERE p.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SELECT d.ProductID, d.ProductDownloadID, d.URL, ProductAttributeName('ProductDownloads', d.ProductDownloadID, 'ProductDownloadName', pLanguageCode) AS ProductDownloadName
  FROM ProductDownloads d WHERE d.ProductID IN (SELECT x.ProductID FROM tmpBlockProducts x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductBlocks(IN ProductBlockID INT, IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN CurrencyID INT, IN CustomerID INT,
  IN isAdmin BOOLEAN, IN FilterBatchProducts BOOLEAN, IN NumOfProductsPerBlock INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL GetProductBlocksOf(LanguageCode, CustomerID, isAdmin, ProductBlockID, IFNULL(PageSize, NumOfProductsPerBlock), (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0),
    CurrencyID, FilterBatchProducts, UserID, NULL, RETURN_VALUE);
  SET RETURN_VALUE = 0;
END //

-- the blocks of a child webshop: those of the customer, with the products of the campaign (when one is given)
CREATE PROCEDURE GetChildProductBlocks(IN CampaignId INT, IN LanguageCode VARCHAR(10), IN CurrencyID INT, IN CustomerID INT, IN isAdmin BOOLEAN,
  IN FilterBatchProducts BOOLEAN, IN NumOfProductsPerBlock INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL GetProductBlocksOf(LanguageCode, CustomerID, isAdmin, NULL, NumOfProductsPerBlock, 0, CurrencyID, FilterBatchProducts, UserID, CampaignId, RETURN_VALUE);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductBlock(IN CustomerID INT, IN ImageName VARCHAR(100), IN VisibleFrom DATETIME, IN IsVisible BOOLEAN, IN VisibleTo DATETIME,
  IN BlockColor VARCHAR(50), IN TextColor VARCHAR(50), IN TranslationsTableParameter LONGTEXT, OUT ProductBlockID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductBlocks (CustomerID, ImageName, VisibleFrom, IsVisible, VisibleTo, BlockColor, TextColor, SortOrder)
  SELECT CustomerID, ImageName, VisibleFrom, IsVisible, VisibleTo, BlockColor, TextColor, IFNULL(MAX(b.SortOrder), 0) + 1
  FROM ProductBlocks b WHERE b.CustomerID = CustomerID;
  SET ProductBlockID = LAST_INSERT_ID();
  CALL SaveProductAttributeTranslations('ProductBlocks', ProductBlockID, TranslationsTableParameter, NULL, @rv);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateProductBlock(IN ProductBlockID INT, IN ImageName VARCHAR(100), IN VisibleFrom DATETIME, IN IsVisible BOOLEAN, IN VisibleTo DATETIME,
  IN BlockColor VARCHAR(50), IN TextColor VARCHAR(50), IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductBlocks b SET b.ImageName = ImageName, b.VisibleFrom = VisibleFrom, b.IsVisible = IsVisible, b.VisibleTo = VisibleTo,
         b.BlockColor = BlockColor, b.TextColor = TextColor
  WHERE b.ProductBlockID = ProductBlockID;
  CALL SaveProductAttributeTranslations('ProductBlocks', ProductBlockID, TranslationsTableParameter, NULL, @rv);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE DeleteProductBlock(IN ProductBlockID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE bp FROM ProductBlocks_Products bp WHERE bp.ProductBlockID = ProductBlockID;
  DELETE t FROM Translations t WHERE t.ObjectType = 'ProductBlocks' AND t.ObjectID = ProductBlockID;
  DELETE b FROM ProductBlocks b WHERE b.ProductBlockID = ProductBlockID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AddProductToBlock(IN ProductBlockID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductBlocks_Products (ProductBlockID, ProductID)
  SELECT b.ProductBlockID, p.ProductID FROM ProductBlocks b JOIN Products p ON p.ProductID = ProductID WHERE b.ProductBlockID = ProductBlockID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE RemoveProductFromBlock(IN ProductBlockID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE bp FROM ProductBlocks_Products bp WHERE bp.ProductBlockID = ProductBlockID AND bp.ProductID = ProductID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- a product already in the block stops the whole list, with SQL Server's words for it
CREATE PROCEDURE AddBulkProductToBlock(IN ProductBlockID INT, IN ProductIDTableParam LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM JSON_TABLE(ProductIDTableParam, '$[*]' COLUMNS(Ids INT PATH '$.Ids')) j
             JOIN ProductBlocks_Products bp ON bp.ProductBlockID = ProductBlockID AND bp.ProductID = j.Ids) THEN
    SIGNAL SQLSTATE '23000' SET MESSAGE_TEXT = 'Cannot insert duplicate key in object ProductBlocks_Products.';
  END IF;
  INSERT INTO ProductBlocks_Products (ProductBlockID, ProductID)
  SELECT DISTINCT b.ProductBlockID, p.ProductID
  FROM JSON_TABLE(ProductIDTableParam, '$[*]' COLUMNS(Ids INT PATH '$.Ids')) j
  JOIN Products p ON p.ProductID = j.Ids JOIN ProductBlocks b ON b.ProductBlockID = ProductBlockID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE RemoveBulkProductFromBlock(IN ProductBlockID INT, IN ProductIDTableParam LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DELETE bp FROM ProductBlocks_Products bp
  JOIN JSON_TABLE(ProductIDTableParam, '$[*]' COLUMNS(Ids INT PATH '$.Ids')) j ON j.Ids = bp.ProductID
  WHERE bp.ProductBlockID = ProductBlockID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- moves the customer's block at CurrentSortOrder to DesiredSortOrder and the blocks between by one; answers the rows moved
CREATE PROCEDURE ChangeBlockSortOrder(IN CurrentSortOrder INT, IN CustomerID INT, IN DesiredSortOrder INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vBlockID INT DEFAULT (SELECT MIN(b.ProductBlockID) FROM ProductBlocks b WHERE b.CustomerID = CustomerID AND b.SortOrder = CurrentSortOrder);
  IF CurrentSortOrder = DesiredSortOrder THEN
    SET RETURN_VALUE = -1;
  ELSEIF vBlockID IS NULL THEN
    SET RETURN_VALUE = 0;
  ELSE
    UPDATE ProductBlocks b
    SET b.SortOrder = CASE WHEN b.ProductBlockID = vBlockID THEN DesiredSortOrder
                           WHEN CurrentSortOrder < DesiredSortOrder THEN b.SortOrder - 1 ELSE b.SortOrder + 1 END
    WHERE b.CustomerID = CustomerID
      AND b.SortOrder BETWEEN LEAST(CurrentSortOrder, DesiredSortOrder) AND GREATEST(CurrentSortOrder, DesiredSortOrder);
    SET RETURN_VALUE = ROW_COUNT();
  END IF;
END //

-- ---------------------------------------------------------------- likes

CREATE PROCEDURE GetProductLikes(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN FilterBatchProducts BOOLEAN, IN ProductID INT, IN UserID INT,
  IN CurrencyID INT, IN CustomerID INT, IN ProductLikeID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DECLARE vCurrencyID INT DEFAULT CurrencyID;
  DROP TEMPORARY TABLE IF EXISTS tmpLikes;
  CREATE TEMPORARY TABLE tmpLikes AS
  SELECT pl.ProductLikeID, pl.ProductID, pl.UserID, pl.Quantity, pl.LikeDate, COUNT(*) OVER () AS TotalItemsCount
  FROM ProductLikes pl LEFT JOIN Users u ON u.UserID = pl.UserID JOIN Products p ON p.ProductID = pl.ProductID
  WHERE (ProductLikeID IS NULL OR pl.ProductLikeID = ProductLikeID) AND (ProductID IS NULL OR pl.ProductID = ProductID)
    AND (IFNULL(FilterBatchProducts, 0) = 0 OR p.ProductBatchID IS NULL
         OR p.ProductID = (SELECT MIN(b.ProductID) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID AND b.isDeleted = 0))
    AND (UserID IS NULL OR pl.UserID = UserID) AND (CustomerID IS NULL OR u.CustomerID = CustomerID)
  ORDER BY pl.LikeDate DESC, pl.ProductLikeID DESC
  LIMIT vOffset, vLimit;
  SELECT x.ProductLikeID, p.SupplierID, su.Name AS SupplierName, su.QualityLevel AS SupplierQualityLevel, x.UserID, u.Name AS UserName, x.Quantity, x.LikeDate,
         CAST((SELECT SUM(a.Quantity) FROM ProductLikes a WHERE a.ProductID = x.ProductID) AS INT) AS TotalQuantity,
         (SELECT COUNT(*) FROM ProductLikes a WHERE a.ProductID = x.ProductID) AS NumberOfLikes,
         p.ProductID, p.ProductIdManual, p.ParentProductID, p.StockParentProductID, sp.DiscontinuedDate AS StockParentProductDiscontinuedDate,
         IFNULL(ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', cu.CustomerID), ProductAttributeName('Products', p.ProductID, 'ProductName', LanguageCode)) AS ProductName,
         IFNULL(p.ImageName, '') AS ImageName,
         ProductAttributeName('Products', p.ProductID, 'ImageAlternativeText', LanguageCode) AS ImageAlternativeText,
         ProductAttributeName('Products', p.ProductID, 'ProductCardLabel', LanguageCode) AS ProductCardLabel,
         ProductAttributeName('ProductUnits', p.ProductUnitID, 'ProductUnitName', LanguageCode) AS ProductUnitName,
         IFNULL(cur.CurrencyID, 0) AS CurrencyID, cur.Code AS CurrencyCode, cur.Symbol AS CurrencySymbol,
         p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.MinimumProductionOrder, p.isInternalStockProduct, p.StockBalance,
         p.OnStockFromDate, prl.ProductionLineID AS PriorityProductProductionLineID, prl.ProductionDate,
         prl.DeliveryDate, ProductNearestDeliveryDate(p.ProductID) AS NearestDeliveryDate, ProductLineOrderedQuantity(prl.ProductionLineID) AS OrderedQuantity,
         ProductVATToInclude(IFNULL(CustomerID, u.CustomerID)) AS VATPercentage,
         p.TransportationOriginCountryCode, IFNULL(ProductAttributeName('Countries', co.CountryID, 'CountryName', LanguageCode), co.Name) AS TransportationOriginCountryName,
         p.isMarketingProduct, x.TotalItemsCount,
         pp.StockBalance AS ParentStockBalance, pp.OnStockFromDate AS ParentOnStockFromDate, ShoppingCart_TreatDeliveryWeeksAsDays(cu.CustomerID) AS TreatDeliveryWeeksAsDaysForISPs,
         p.ProductNewEndDate, IF(cp.ProductDiscountPercentage IS NULL, p.ProductDiscountEndDate, cp.ProductDiscountEndDate) AS ProductDiscountEndDate,
         IFNULL(cp.ProductDiscountPercentage, p.ProductDiscountPercentage) AS ProductDiscountPercentage
  FROM tmpLikes x
  JOIN Products p ON p.ProductID = x.ProductID
  LEFT JOIN Products pp ON pp.ProductID = IFNULL(p.ParentProductID, p.StockParentProductID)
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  LEFT JOIN Users u ON u.UserID = x.UserID
  LEFT JOIN Customers cu ON cu.CustomerID = IFNULL(CustomerID, u.CustomerID)
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = IFNULL(CustomerID, u.CustomerID)
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  LEFT JOIN Countries co ON co.Alpha2Code = p.TransportationOriginCountryCode
  LEFT JOIN Currencies cur ON cur.CurrencyID = IFNULL(vCurrencyID, p.CurrencyID)
  ORDER BY x.LikeDate DESC, x.ProductLikeID DESC;
  SELECT pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) AS Price, pr.isFixedPrice
  FROM ProductPrices pr JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT x.ProductID FROM tmpLikes x)
     OR pr.ProductID IN (SELECT p.ParentProductID FROM Products p JOIN tmpLikes x ON x.ProductID = p.ProductID)
  ORDER BY pr.ProductID, pr.MinimumQuantity;
  SELECT x.ProductLikeID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM tmpLikes x JOIN Users u ON u.UserID = x.UserID JOIN CustomerProductFixedLogos f ON f.ProductID = x.ProductID AND f.CustomerID = u.CustomerID;
  SELECT pr.ProductID, ppp.ProductPriceID, ppp.LogoTypeID, ppp.NumberOfColors, ppp.LogoPositionID, ppp.LogoMaxAreaID,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price, ppp.isFixedLogo
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price, lp.isFixedPrice
  FROM ProductionLinePrices lp JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID JOIN Products p ON p.ProductID = pl.ProductID
  WHERE pl.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT lp.ProductionLineID, lpp.ProductionLinePriceID, lpp.LogoTypeID, lpp.NumberOfColors, lpp.LogoPositionID, lpp.LogoMaxAreaID,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price, lpp.isFixedLogo
  FROM ProductionLinePrintPrices lpp JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = lpp.ProductionLinePriceID
  JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID JOIN Products p ON p.ProductID = pl.ProductID
  WHERE pl.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT pc.ProductID, c.ProductColorID, c.ColorCode, c.ParentColorID, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', LanguageCode) AS ProductColorName
  FROM Products_ProductColors pc JOIN ProductColors c ON c.ProductColorID = pc.ProductColorID
  WHERE pc.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', LanguageCode) AS FutureStockName
  FROM ProductFutureStocks fs WHERE fs.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', LanguageCode) AS FutureStockName
  FROM ProductFutureStocks fs JOIN Products p ON fs.ProductID IN (p.ParentProductID, p.StockParentProductID)
  WHERE p.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SELECT d.ProductID, d.ProductDownloadID, d.URL, ProductAttributeName('ProductDownloads', d.ProductDownloadID, 'ProductDownloadName', LanguageCode) AS ProductDownloadName
  FROM ProductDownloads d WHERE d.ProductID IN (SELECT x.ProductID FROM tmpLikes x);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CreateProductLike(IN ProductID INT, IN UserID INT, IN Quantity INT, OUT ProductLikeID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ProductLikes (ProductID, UserID, Quantity, LikeDate) VALUES (ProductID, UserID, IFNULL(Quantity, 0), NOW());
  SET ProductLikeID = LAST_INSERT_ID();
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE DeleteProductLike(IN ProductLikeID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE pl FROM ProductLikes pl WHERE pl.ProductLikeID = ProductLikeID;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- the liked products of the period, most liked first
CREATE PROCEDURE GetProductLikeStats(IN `Start` DATETIME, IN `End` DATETIME, IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID, CAST(SUM(pl.Quantity) AS INT) AS Quantity, COUNT(*) AS NumberOfLikes,
         ProductAttributeName('Products', p.ProductID, 'ProductName', LanguageCode) AS ProductName,
         ProductAttributeName('Products', p.ProductID, 'ImageAlternativeText', LanguageCode) AS ImageAlternativeText,
         IFNULL(p.ImageName, '') AS ImageName, p.ProductIdManual, su.Name AS SupplierName, p.SupplierID
  FROM ProductLikes pl JOIN Products p ON p.ProductID = pl.ProductID LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  WHERE pl.LikeDate >= `Start` AND pl.LikeDate <= `End`
  GROUP BY p.ProductID, p.ImageName, p.ProductIdManual, su.Name, p.SupplierID
  ORDER BY NumberOfLikes DESC, Quantity DESC, p.ProductID;
  SET RETURN_VALUE = 0;
END //

-- the products that the customer's users liked, with their likes summed up and their address on the customer's web shop
CREATE PROCEDURE LikedProductOverview(IN CustomerId INT, IN ImageLocation VARCHAR(255), IN MainDomain VARCHAR(255), IN PageSize INT, IN PageIndex INT,
  IN ProductIdManual VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT p.ProductID, p.ProductIdManual, p.SupplierID, ProductAttributeName('Products', p.ProductID, 'ProductName', 'en') AS Name, p.ImageName,
         CONCAT(IFNULL(ImageLocation, ''), 'ProductImages/', p.SupplierID, '/', p.ProductIdManual, '/', IFNULL(p.ImageName, '')) AS ImageURL,
         COUNT(*) AS NumberOfLikes, CAST(SUM(pl.Quantity) AS INT) AS TotalQuantity, MAX(pl.LikeDate) AS LikeDate, COUNT(*) OVER () AS TotalItemsCount,
         CONCAT(MAX(cu.DomainName), '.', MainDomain, '/product/', p.ProductID) AS ProductUrl
  FROM ProductLikes pl
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Users u ON u.UserID = pl.UserID
  LEFT JOIN Customers cu ON cu.CustomerID = CustomerId
  WHERE (CustomerId IS NULL OR u.CustomerID = CustomerId) AND (ProductIdManual IS NULL OR p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%'))
  GROUP BY p.ProductID, p.ProductIdManual, p.SupplierID, p.ImageName
  ORDER BY NumberOfLikes DESC, p.ProductID
  LIMIT vOffset, vLimit;
  SET RETURN_VALUE = 0;
END //

DELIMITER ;
