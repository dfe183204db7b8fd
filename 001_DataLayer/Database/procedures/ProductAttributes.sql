-- Procedures of the product attributes: sizes, colours, properties, tags, roles, groups, batches, blocks, likes, reviews.
-- Translations table parameters come as JSON rows: TranslationID, LanguageID, LanguageCode, ObjectID, ObjectType, PropertyName, PropertyValue, ParentUID, Action.
DELIMITER //

-- Writes the translation rows of one object: insert/update replace the value, delete removes it; rows of another ParentUID are left out.
CREATE PROCEDURE SaveProductAttributeTranslations(IN pObjectType VARCHAR(50), IN pObjectID INT, IN pTranslations LONGTEXT, IN pParentUID VARCHAR(50))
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

CREATE PROCEDURE GetDefaultTranslations(IN ObjectType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT l.LanguageID, l.Code AS LanguageCode, 0 AS ObjectID, tp.ObjectType, tp.PropertyName, '' AS PropertyValue
  FROM TranslationProperties tp
  JOIN Languages l ON l.isDeleted = 0
  WHERE tp.ObjectType = ObjectType
  ORDER BY l.LanguageID, tp.PropertyName;
  SET RETURN_VALUE = 0;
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
    CALL SaveProductAttributeTranslations('ProductSizes', ProductSizeID, TranslationsTableParameter, NULL);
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
    CALL SaveProductAttributeTranslations('ProductSizes', ProductSizeID, TranslationsTableParameter, NULL);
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
  JOIN Products p ON p.ProductID = b.ProductID OR p.ProductBatchID = b.ProductBatchID;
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
    CALL SaveProductAttributeTranslations('ProductColors', ProductColorID, TranslationsTableParameter, NULL);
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
    CALL SaveProductAttributeTranslations('ProductColors', ProductColorID, TranslationsTableParameter, NULL);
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

-- the colours of the products that match the search
CREATE PROCEDURE GetSearchColors(IN LanguageCode VARCHAR(10), IN ProductName VARCHAR(255), IN ProductMaterial VARCHAR(255), IN CurrencyID INT, IN CategoryID INT,
  IN Quantity INT, IN PriceFrom DECIMAL(18,4), IN PriceTo DECIMAL(18,4), IN DeliveryDate DATETIME, IN ColorID INT, IN CustomerID INT, IN FirstSubcategoryRule BOOLEAN,
  IN MinimumSupplierQualityLevel INT, IN ShowPricesIncludingLogoType INT, IN UserID INT, IN IsWebshop BOOLEAN, IN ProductTagIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT DISTINCT c.ProductColorID, c.ColorCode, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', LanguageCode) AS ColorName,
         CAST(NULL AS DECIMAL(18,4)) AS SliderMinPrice, CAST(NULL AS DECIMAL(18,4)) AS SliderMaxPrice
  FROM ProductColors c
  JOIN Products_ProductColors pc ON pc.ProductColorID = c.ProductColorID
  WHERE c.isDeleted = 0
    AND (ProductName IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'Products' AND t.ObjectID = pc.ProductID
                                        AND t.PropertyName = 'ProductName' AND t.PropertyValue LIKE CONCAT('%', ProductName, '%')))
    AND (ProductTagIDs IS NULL OR EXISTS (SELECT 1 FROM Products_ProductTags ppt
                                          JOIN JSON_TABLE(ProductTagIDs, '$[*]' COLUMNS(ProductTagID INT PATH '$.ProductTagID')) j ON j.ProductTagID = ppt.ProductTagID
                                          WHERE ppt.ProductID = pc.ProductID))
  ORDER BY ColorName;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetProductBatchColors(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN ProductIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBatchProducts;
  CREATE TEMPORARY TABLE tmpBatchProducts AS
  SELECT DISTINCT p.ProductID, p.ProductIdManual, p.SupplierID, p.ImageName, p.StockBalance
  FROM JSON_TABLE(ProductIDs, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j
  JOIN Products b ON b.ProductID = j.ProductID
  JOIN Products p ON p.ProductID = b.ProductID OR p.ProductBatchID = b.ProductBatchID;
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
CREATE PROCEDURE SaveProductPropertyOptions(IN pProductPropertyID INT, IN pOptions LONGTEXT, IN pOptionsTranslations LONGTEXT)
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
      CALL SaveProductAttributeTranslations('ProductOptions', LAST_INSERT_ID(), pOptionsTranslations, vUID);
    ELSEIF vAction = 'update' THEN
      CALL SaveProductAttributeTranslations('ProductOptions', vOptionID, pOptionsTranslations, vUID);
    ELSEIF vAction = 'delete' THEN
      UPDATE ProductOptions o SET o.isDeleted = 1 WHERE o.ProductOptionID = vOptionID AND o.ProductPropertyID = pProductPropertyID;
    END IF;
  END LOOP;
  CLOSE cur;
END //

CREATE PROCEDURE CreateProductProperty(IN SupplierID INT, IN ProductOptionsTableParameter LONGTEXT, IN ProductOptionsTranslationsTableParameter LONGTEXT,
  IN TranslationsTableParameter LONGTEXT, OUT ProductPropertyID INT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductAttributeNameTaken('ProductProperties', 'PropertyName', NULL, TranslationsTableParameter) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO ProductProperties (SupplierID) VALUES (SupplierID);
    SET ProductPropertyID = LAST_INSERT_ID();
    CALL SaveProductAttributeTranslations('ProductProperties', ProductPropertyID, TranslationsTableParameter, NULL);
    CALL SaveProductPropertyOptions(ProductPropertyID, ProductOptionsTableParameter, ProductOptionsTranslationsTableParameter);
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
    CALL SaveProductAttributeTranslations('ProductProperties', ProductPropertyID, TranslationsTableParameter, NULL);
    CALL SaveProductPropertyOptions(ProductPropertyID, ProductOptionsTableParameter, ProductOptionsTranslationsTableParameter);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductProperty(IN ProductPropertyID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductProperties pp SET pp.isDeleted = 1 WHERE pp.ProductPropertyID = ProductPropertyID AND pp.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

DELIMITER ;
