-- Procedures of the price settings: additional and governmental costs, logo types, positions and max areas,
-- supplier print prices, supplier profits, EvraFen commissions, customer fees, transportation handling costs.
-- Table parameters come as JSON rows; translations as TranslationID, LanguageID, LanguageCode, ObjectID, ObjectType,
-- PropertyName, PropertyValue, ParentUID, Action.
DELIMITER //

CREATE FUNCTION PriceSettings_Translation(pObjectType VARCHAR(50), pObjectID INT, pPropertyName VARCHAR(50), pLanguageCode VARCHAR(10)) RETURNS LONGTEXT
READS SQL DATA
BEGIN
  RETURN (SELECT t.PropertyValue FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
          WHERE t.ObjectType = pObjectType AND t.ObjectID = pObjectID AND t.PropertyName = pPropertyName
            AND l.Code = IFNULL(pLanguageCode, 'en') LIMIT 1);
END //

-- the supplier an additional cost, governmental cost or logo position belongs to
CREATE FUNCTION PriceSettings_SupplierOf(pObjectType VARCHAR(50), pObjectID INT) RETURNS INT
READS SQL DATA
RETURN CASE pObjectType
  WHEN 'ProductAdditionalCosts' THEN (SELECT c.SupplierID FROM ProductAdditionalCosts c WHERE c.ProductAdditionalCostID = pObjectID)
  WHEN 'ProductGovernmentalCosts' THEN (SELECT g.SupplierID FROM ProductGovernmentalCosts g WHERE g.ProductGovernmentalCostID = pObjectID)
  ELSE (SELECT p.SupplierID FROM LogoPositions p WHERE p.LogoPositionID = pObjectID) END //

-- whether another object of the type of the same supplier (a new object's, else the object's own) holds one of the given values of the
-- property (in the same language)
CREATE FUNCTION PriceSettings_NameTaken(pObjectType VARCHAR(50), pPropertyName VARCHAR(50), pObjectID INT, pTranslations LONGTEXT,
  pSupplierID INT) RETURNS BOOLEAN
READS SQL DATA
BEGIN
  RETURN EXISTS (
    SELECT 1
    FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
           PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', Act VARCHAR(20) PATH '$.Action')) j
    LEFT JOIN Languages l ON l.Code = j.LanguageCode
    JOIN Translations t ON t.ObjectType = pObjectType AND t.PropertyName = pPropertyName
      AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND t.PropertyValue = j.PropertyValue
    WHERE j.PropertyName = pPropertyName AND IFNULL(j.Act, '') <> 'delete' AND t.ObjectID <> IFNULL(pObjectID, 0)
      AND PriceSettings_SupplierOf(pObjectType, t.ObjectID) <=> IFNULL(pSupplierID, PriceSettings_SupplierOf(pObjectType, pObjectID))
      AND (pObjectType <> 'ProductAdditionalCosts' OR EXISTS (SELECT 1 FROM ProductAdditionalCosts c WHERE c.ProductAdditionalCostID = t.ObjectID AND c.isDeleted = 0))
      AND (pObjectType <> 'LogoPositions' OR EXISTS (SELECT 1 FROM LogoPositions p WHERE p.LogoPositionID = t.ObjectID AND p.isDeleted = 0)));
END //

CREATE PROCEDURE PriceSettings_GetTranslations(IN pObjectType VARCHAR(50))
BEGIN
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = pObjectType
  ORDER BY t.ObjectID, t.LanguageID, t.PropertyName;
END //

-- ProductAdditionalCosts

CREATE PROCEDURE PriceSettings_GetProductAdditionalCostOptions()
BEGIN
  SELECT o.ProductAdditionalCostOptionID, o.ProductAdditionalCostID, o.DefaultPrice
  FROM ProductAdditionalCostOptions o ORDER BY o.ProductAdditionalCostOptionID;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue, o.ProductAdditionalCostID
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = t.ObjectID
  WHERE t.ObjectType = 'ProductAdditionalCostOptions'
  ORDER BY t.ObjectID, t.LanguageID, t.PropertyName;
  CALL PriceSettings_GetTranslations('ProductAdditionalCosts');
END //

CREATE PROCEDURE GetProductAdditionalCosts(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN Name VARCHAR(255),
  IN ProductAdditionalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.ProductAdditionalCostID, c.SupplierID, c.DefaultPrice, c.DefaultCurrencyID, c.DefaultProductAdditionalCostTypeID, c.DefaultIsOptional
  FROM ProductAdditionalCosts c
  WHERE (ProductAdditionalCostID IS NULL OR c.ProductAdditionalCostID = ProductAdditionalCostID)
    AND (SupplierID IS NULL OR c.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR c.isDeleted = 0)
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductAdditionalCosts' AND t.ObjectID = c.ProductAdditionalCostID
         AND t.PropertyName = 'AdditionalCostName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY PriceSettings_Translation('ProductAdditionalCosts', c.ProductAdditionalCostID, 'AdditionalCostName', LanguageCode), c.ProductAdditionalCostID;
  CALL PriceSettings_GetProductAdditionalCostOptions();
END //

CREATE PROCEDURE GetProductAdditionalCostsWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN PageSize INT, IN PageIndex INT,
  IN IncludeDeleted BOOLEAN, IN ProductAdditionalCostID INT, IN name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT c.ProductAdditionalCostID, c.SupplierID, c.DefaultPrice, c.DefaultCurrencyID, c.DefaultProductAdditionalCostTypeID, c.DefaultIsOptional,
         COUNT(*) OVER () AS TotalItemsCount
  FROM ProductAdditionalCosts c
  WHERE (ProductAdditionalCostID IS NULL OR c.ProductAdditionalCostID = ProductAdditionalCostID)
    AND (SupplierID IS NULL OR c.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR c.isDeleted = 0)
    AND (name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'ProductAdditionalCosts' AND t.ObjectID = c.ProductAdditionalCostID
         AND t.PropertyName = 'AdditionalCostName' AND t.PropertyValue LIKE CONCAT('%', name, '%')))
  ORDER BY PriceSettings_Translation('ProductAdditionalCosts', c.ProductAdditionalCostID, 'AdditionalCostName', LanguageCode), c.ProductAdditionalCostID
  LIMIT vSize OFFSET vSkip;
  CALL PriceSettings_GetProductAdditionalCostOptions();
END //

-- inserts, updates or deletes the options of a cost; each option's translations are the rows whose ParentUID is its UID
CREATE PROCEDURE PriceSettings_SaveProductAdditionalCostOptions(IN pCostID INT, IN pOptions LONGTEXT, IN pTranslations LONGTEXT)
BEGIN
  DECLARE i INT DEFAULT 0;
  DECLARE vAction VARCHAR(20);
  DECLARE vUID VARCHAR(50);
  DECLARE vOptionID INT;
  WHILE i < IFNULL(JSON_LENGTH(pOptions), 0) DO
    SET vAction = JSON_VALUE(pOptions, CONCAT('$[', i, '].Action'));
    SET vUID = JSON_VALUE(pOptions, CONCAT('$[', i, '].UID'));
    SET vOptionID = JSON_VALUE(pOptions, CONCAT('$[', i, '].ProductAdditionalCostOptionID'));
    IF vAction = 'insert' THEN
      INSERT INTO ProductAdditionalCostOptions (ProductAdditionalCostID, DefaultPrice)
      VALUES (pCostID, JSON_VALUE(pOptions, CONCAT('$[', i, '].DefaultPrice')));
      SET vOptionID = LAST_INSERT_ID();
    ELSEIF vAction = 'update' THEN
      UPDATE ProductAdditionalCostOptions o SET o.DefaultPrice = JSON_VALUE(pOptions, CONCAT('$[', i, '].DefaultPrice'))
      WHERE o.ProductAdditionalCostOptionID = vOptionID AND o.ProductAdditionalCostID = pCostID;
    ELSEIF vAction = 'delete' THEN
      DELETE FROM ProductAdditionalCostOptions WHERE ProductAdditionalCostOptionID = vOptionID AND ProductAdditionalCostID = pCostID;
      DELETE FROM Translations WHERE ObjectType = 'ProductAdditionalCostOptions' AND ObjectID = vOptionID;
    END IF;
    IF IFNULL(vAction, '') <> 'delete' AND vOptionID IS NOT NULL AND pTranslations IS NOT NULL THEN
      CALL SaveTranslations('ProductAdditionalCostOptions', vOptionID, pTranslations, vUID);
    END IF;
    SET i = i + 1;
  END WHILE;
END //

CREATE PROCEDURE CreateProductAdditionalCost(IN SupplierID INT, IN DefaultPrice DECIMAL(18,4), IN DefaultCurrencyID INT,
  IN DefaultProductAdditionalCostTypeID INT, IN DefaultIsOptional BOOLEAN, IN ProductAdditionalCostOptionsTableParameter LONGTEXT,
  IN ProductAdditionalCostOptionsTranslationsTableParameter LONGTEXT, IN TranslationsTableParameter LONGTEXT,
  OUT ProductAdditionalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM ProductAdditionalCosts c WHERE c.isDeleted = 0 AND c.SupplierID <=> SupplierID AND c.DefaultPrice <=> DefaultPrice
             AND c.DefaultCurrencyID <=> DefaultCurrencyID AND c.DefaultProductAdditionalCostTypeID <=> DefaultProductAdditionalCostTypeID
             AND c.DefaultIsOptional <=> DefaultIsOptional) THEN
    SET RETURN_VALUE = 2;
  ELSEIF PriceSettings_NameTaken('ProductAdditionalCosts', 'AdditionalCostName', NULL, TranslationsTableParameter, SupplierID) THEN
    SET RETURN_VALUE = 3;
  ELSE
    INSERT INTO ProductAdditionalCosts (SupplierID, DefaultPrice, DefaultCurrencyID, DefaultProductAdditionalCostTypeID, DefaultIsOptional)
    VALUES (SupplierID, DefaultPrice, DefaultCurrencyID, DefaultProductAdditionalCostTypeID, DefaultIsOptional);
    SET ProductAdditionalCostID = LAST_INSERT_ID();
    CALL SaveTranslations('ProductAdditionalCosts', ProductAdditionalCostID, TranslationsTableParameter, NULL);
    CALL PriceSettings_SaveProductAdditionalCostOptions(ProductAdditionalCostID, ProductAdditionalCostOptionsTableParameter,
      ProductAdditionalCostOptionsTranslationsTableParameter);
  END IF;
END //

CREATE PROCEDURE UpdateProductAdditionalCost(IN ProductAdditionalCostID INT, IN DefaultPrice DECIMAL(18,4), IN DefaultCurrencyID INT,
  IN DefaultProductAdditionalCostTypeID INT, IN DefaultIsOptional BOOLEAN, IN ProductAdditionalCostOptionsTableParameter LONGTEXT,
  IN ProductAdditionalCostOptionsTranslationsTableParameter LONGTEXT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM ProductAdditionalCosts c JOIN ProductAdditionalCosts me ON me.ProductAdditionalCostID = ProductAdditionalCostID
             WHERE c.isDeleted = 0 AND c.ProductAdditionalCostID <> me.ProductAdditionalCostID AND c.SupplierID <=> me.SupplierID
             AND c.DefaultPrice <=> DefaultPrice AND c.DefaultCurrencyID <=> DefaultCurrencyID
             AND c.DefaultProductAdditionalCostTypeID <=> DefaultProductAdditionalCostTypeID AND c.DefaultIsOptional <=> DefaultIsOptional) THEN
    SET RETURN_VALUE = 2;
  ELSEIF PriceSettings_NameTaken('ProductAdditionalCosts', 'AdditionalCostName', ProductAdditionalCostID, TranslationsTableParameter, NULL) THEN
    SET RETURN_VALUE = 3;
  ELSEIF EXISTS (SELECT 1 FROM ProductAdditionalCosts c WHERE c.ProductAdditionalCostID = ProductAdditionalCostID) THEN
    UPDATE ProductAdditionalCosts c SET c.DefaultPrice = DefaultPrice, c.DefaultCurrencyID = DefaultCurrencyID,
      c.DefaultProductAdditionalCostTypeID = DefaultProductAdditionalCostTypeID, c.DefaultIsOptional = DefaultIsOptional
    WHERE c.ProductAdditionalCostID = ProductAdditionalCostID;
    IF TranslationsTableParameter IS NOT NULL THEN
      CALL SaveTranslations('ProductAdditionalCosts', ProductAdditionalCostID, TranslationsTableParameter, NULL);
    END IF;
    CALL PriceSettings_SaveProductAdditionalCostOptions(ProductAdditionalCostID, ProductAdditionalCostOptionsTableParameter,
      ProductAdditionalCostOptionsTranslationsTableParameter);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductAdditionalCost(IN ProductAdditionalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductAdditionalCosts c SET c.isDeleted = 1 WHERE c.ProductAdditionalCostID = ProductAdditionalCostID AND c.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- ProductGovernmentalCosts

CREATE PROCEDURE GetProductGovernmentalCosts(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN ProductGovernmentalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT g.ProductGovernmentalCostID, g.SupplierID, g.Country, g.DefaultPrice, g.DefaultCurrencyID, g.DefaultProductAdditionalCostTypeID, g.DefaultIsOptional
  FROM ProductGovernmentalCosts g
  WHERE (ProductGovernmentalCostID IS NULL OR g.ProductGovernmentalCostID = ProductGovernmentalCostID)
    AND (SupplierID IS NULL OR g.SupplierID = SupplierID)
  ORDER BY PriceSettings_Translation('ProductGovernmentalCosts', g.ProductGovernmentalCostID, 'GovernmentalCostName', LanguageCode), g.ProductGovernmentalCostID;
  CALL PriceSettings_GetTranslations('ProductGovernmentalCosts');
END //

CREATE PROCEDURE CreateProductGovernmentalCost(IN SupplierID INT, IN Country VARCHAR(10), IN DefaultPrice DECIMAL(18,4), IN DefaultCurrencyID INT,
  IN DefaultProductAdditionalCostTypeID INT, IN DefaultIsOptional BOOLEAN, IN TranslationsTableParameter LONGTEXT,
  OUT ProductGovernmentalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM ProductGovernmentalCosts g WHERE g.SupplierID <=> SupplierID AND g.Country <=> Country AND g.DefaultPrice <=> DefaultPrice
             AND g.DefaultCurrencyID <=> DefaultCurrencyID AND g.DefaultProductAdditionalCostTypeID <=> DefaultProductAdditionalCostTypeID
             AND g.DefaultIsOptional <=> DefaultIsOptional) THEN
    SET RETURN_VALUE = 2;
  ELSEIF PriceSettings_NameTaken('ProductGovernmentalCosts', 'GovernmentalCostName', NULL, TranslationsTableParameter, SupplierID) THEN
    SET RETURN_VALUE = 3;
  ELSE
    INSERT INTO ProductGovernmentalCosts (SupplierID, Country, DefaultPrice, DefaultCurrencyID, DefaultProductAdditionalCostTypeID, DefaultIsOptional)
    VALUES (SupplierID, Country, DefaultPrice, DefaultCurrencyID, DefaultProductAdditionalCostTypeID, DefaultIsOptional);
    SET ProductGovernmentalCostID = LAST_INSERT_ID();
    CALL SaveTranslations('ProductGovernmentalCosts', ProductGovernmentalCostID, TranslationsTableParameter, NULL);
  END IF;
END //

CREATE PROCEDURE UpdateProductGovernmentalCost(IN ProductGovernmentalCostID INT, IN Country VARCHAR(10), IN DefaultPrice DECIMAL(18,4),
  IN DefaultCurrencyID INT, IN DefaultProductAdditionalCostTypeID INT, IN DefaultIsOptional BOOLEAN, IN TranslationsTableParameter LONGTEXT,
  OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM ProductGovernmentalCosts g JOIN ProductGovernmentalCosts me ON me.ProductGovernmentalCostID = ProductGovernmentalCostID
             WHERE g.ProductGovernmentalCostID <> me.ProductGovernmentalCostID AND g.SupplierID <=> me.SupplierID AND g.Country <=> Country
             AND g.DefaultPrice <=> DefaultPrice AND g.DefaultCurrencyID <=> DefaultCurrencyID
             AND g.DefaultProductAdditionalCostTypeID <=> DefaultProductAdditionalCostTypeID AND g.DefaultIsOptional <=> DefaultIsOptional) THEN
    SET RETURN_VALUE = 2;
  ELSEIF PriceSettings_NameTaken('ProductGovernmentalCosts', 'GovernmentalCostName', ProductGovernmentalCostID, TranslationsTableParameter, NULL) THEN
    SET RETURN_VALUE = 3;
  ELSEIF EXISTS (SELECT 1 FROM ProductGovernmentalCosts g WHERE g.ProductGovernmentalCostID = ProductGovernmentalCostID) THEN
    UPDATE ProductGovernmentalCosts g SET g.Country = Country, g.DefaultPrice = DefaultPrice, g.DefaultCurrencyID = DefaultCurrencyID,
      g.DefaultProductAdditionalCostTypeID = DefaultProductAdditionalCostTypeID, g.DefaultIsOptional = DefaultIsOptional
    WHERE g.ProductGovernmentalCostID = ProductGovernmentalCostID;
    IF TranslationsTableParameter IS NOT NULL THEN
      CALL SaveTranslations('ProductGovernmentalCosts', ProductGovernmentalCostID, TranslationsTableParameter, NULL);
    END IF;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteProductGovernmentalCost(IN ProductGovernmentalCostID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM ProductGovernmentalCosts WHERE ProductGovernmentalCosts.ProductGovernmentalCostID = ProductGovernmentalCostID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
  DELETE FROM Translations WHERE ObjectType = 'ProductGovernmentalCosts' AND ObjectID = ProductGovernmentalCostID;
END //

-- LogoTypes

CREATE PROCEDURE GetLogoTypes(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN LogoTypeID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT lt.LogoTypeID, lt.SupplierID, lt.Code
  FROM LogoTypes lt
  WHERE (LogoTypeID IS NULL OR lt.LogoTypeID = LogoTypeID)
    AND (SupplierID IS NULL OR lt.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR lt.isDeleted = 0)
  ORDER BY PriceSettings_Translation('LogoTypes', lt.LogoTypeID, 'LogoTypeName', LanguageCode), lt.LogoTypeID;
  CALL PriceSettings_GetTranslations('LogoTypes');
END //

CREATE PROCEDURE GetLogoTypesByName(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT lt.LogoTypeID, lt.SupplierID, lt.Code
  FROM LogoTypes lt
  WHERE (SupplierID IS NULL OR lt.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR lt.isDeleted = 0)
    AND EXISTS (SELECT 1 FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
                WHERE t.ObjectType = 'LogoTypes' AND t.ObjectID = lt.LogoTypeID AND t.PropertyName = 'LogoTypeName'
                  AND l.Code = IFNULL(LanguageCode, 'en') AND t.PropertyValue LIKE CONCAT('%', IFNULL(Name, ''), '%'))
  ORDER BY lt.LogoTypeID;
  CALL PriceSettings_GetTranslations('LogoTypes');
END //

CREATE PROCEDURE GetLogoTypesWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN PageSize INT,
  IN PageIndex INT, IN LogoTypeID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT lt.LogoTypeID, lt.SupplierID, lt.Code, COUNT(*) OVER () AS TotalItemsCount
  FROM LogoTypes lt
  WHERE (LogoTypeID IS NULL OR lt.LogoTypeID = LogoTypeID)
    AND (SupplierID IS NULL OR lt.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR lt.isDeleted = 0)
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'LogoTypes' AND t.ObjectID = lt.LogoTypeID
         AND t.PropertyName = 'LogoTypeName' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY PriceSettings_Translation('LogoTypes', lt.LogoTypeID, 'LogoTypeName', LanguageCode), lt.LogoTypeID
  LIMIT vSize OFFSET vSkip;
  CALL PriceSettings_GetTranslations('LogoTypes');
END //

CREATE PROCEDURE CreateLogoType(IN SupplierID INT, IN Code VARCHAR(50), IN TranslationsTableParameter LONGTEXT, OUT LogoTypeID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO LogoTypes (SupplierID, Code) VALUES (SupplierID, Code);
  SET LogoTypeID = LAST_INSERT_ID();
  CALL SaveTranslations('LogoTypes', LogoTypeID, TranslationsTableParameter, NULL);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateLogoType(IN LogoTypeID INT, IN Code VARCHAR(50), IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM LogoTypes lt WHERE lt.LogoTypeID = LogoTypeID AND lt.isDeleted = 0) THEN
    UPDATE LogoTypes lt SET lt.Code = Code WHERE lt.LogoTypeID = LogoTypeID;
    IF TranslationsTableParameter IS NOT NULL THEN
      CALL SaveTranslations('LogoTypes', LogoTypeID, TranslationsTableParameter, NULL);
    END IF;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteLogoType(IN LogoTypeID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE LogoTypes lt SET lt.isDeleted = 1 WHERE lt.LogoTypeID = LogoTypeID AND lt.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- LogoPositions

CREATE PROCEDURE GetLogoPositions(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN LogoPositionID INT,
  IN Description VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT p.LogoPositionID, p.SupplierID, s.Name AS SupplierName
  FROM LogoPositions p LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
  WHERE (LogoPositionID IS NULL OR p.LogoPositionID = LogoPositionID)
    AND (SupplierID IS NULL OR p.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR p.isDeleted = 0)
    AND (Description IS NULL OR EXISTS (SELECT 1 FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
         WHERE t.ObjectType = 'LogoPositions' AND t.ObjectID = p.LogoPositionID AND t.PropertyName = 'LogoPositionDescription'
           AND l.Code = IFNULL(LanguageCode, 'en') AND t.PropertyValue LIKE CONCAT('%', Description, '%')))
  ORDER BY p.LogoPositionID;
  CALL PriceSettings_GetTranslations('LogoPositions');
END //

CREATE PROCEDURE GetLogoPositionsWithPagination(IN LanguageCode VARCHAR(10), IN SupplierID INT, IN IncludeDeleted BOOLEAN, IN PageSize INT,
  IN PageIndex INT, IN LogoPositionID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT p.LogoPositionID, p.SupplierID, s.Name AS SupplierName, COUNT(*) OVER () AS TotalItemsCount
  FROM LogoPositions p LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
  WHERE (LogoPositionID IS NULL OR p.LogoPositionID = LogoPositionID)
    AND (SupplierID IS NULL OR p.SupplierID = SupplierID)
    AND (IFNULL(IncludeDeleted, 0) = 1 OR p.isDeleted = 0)
    AND (Name IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'LogoPositions' AND t.ObjectID = p.LogoPositionID
         AND t.PropertyName = 'LogoPositionDescription' AND t.PropertyValue LIKE CONCAT('%', Name, '%')))
  ORDER BY PriceSettings_Translation('LogoPositions', p.LogoPositionID, 'LogoPositionDescription', LanguageCode), p.LogoPositionID
  LIMIT vSize OFFSET vSkip;
  CALL PriceSettings_GetTranslations('LogoPositions');
END //

CREATE PROCEDURE CreateLogoPosition(IN SupplierID INT, IN SupplierName VARCHAR(255), IN TranslationsTableParameter LONGTEXT,
  OUT LogoPositionID INT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: SupplierName (the position belongs to its supplier by SupplierID)
  SET RETURN_VALUE = 0;
  IF PriceSettings_NameTaken('LogoPositions', 'LogoPositionDescription', NULL, TranslationsTableParameter, SupplierID) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO LogoPositions (SupplierID) VALUES (SupplierID);
    SET LogoPositionID = LAST_INSERT_ID();
    CALL SaveTranslations('LogoPositions', LogoPositionID, TranslationsTableParameter, NULL);
  END IF;
END //

CREATE PROCEDURE UpdateLogoPosition(IN LogoPositionID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF PriceSettings_NameTaken('LogoPositions', 'LogoPositionDescription', LogoPositionID, TranslationsTableParameter, NULL) THEN
    SET RETURN_VALUE = 2;
  ELSEIF EXISTS (SELECT 1 FROM LogoPositions p WHERE p.LogoPositionID = LogoPositionID AND p.isDeleted = 0) THEN
    IF TranslationsTableParameter IS NOT NULL THEN
      CALL SaveTranslations('LogoPositions', LogoPositionID, TranslationsTableParameter, NULL);
    END IF;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteLogoPosition(IN LogoPositionID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE LogoPositions p SET p.isDeleted = 1 WHERE p.LogoPositionID = LogoPositionID AND p.isDeleted = 0;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- LogoMaxAreas

CREATE PROCEDURE GetLogoMaxAreas(IN SupplierID INT, IN LogoMaxAreaID INT, IN Description VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT a.LogoMaxAreaID, a.SupplierID, a.Width, a.Height, a.Diameter, a.Surface, a.Description
  FROM LogoMaxAreas a
  WHERE (LogoMaxAreaID IS NULL OR a.LogoMaxAreaID = LogoMaxAreaID)
    AND (SupplierID IS NULL OR a.SupplierID = SupplierID)
    AND (Description IS NULL OR a.Description LIKE CONCAT('%', Description, '%'))
  ORDER BY a.Description, a.LogoMaxAreaID;
END //

CREATE PROCEDURE GetLogoMaxAreasWithPagination(IN SupplierID INT, IN LogoMaxAreaID INT, IN PageSize INT, IN PageIndex INT,
  IN Description VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT a.LogoMaxAreaID, a.SupplierID, a.Width, a.Height, a.Diameter, a.Surface, a.Description, COUNT(*) OVER () AS TotalItemsCount
  FROM LogoMaxAreas a
  WHERE (LogoMaxAreaID IS NULL OR a.LogoMaxAreaID = LogoMaxAreaID)
    AND (SupplierID IS NULL OR a.SupplierID = SupplierID)
    AND (Description IS NULL OR a.Description LIKE CONCAT('%', Description, '%'))
  ORDER BY a.Description, a.LogoMaxAreaID
  LIMIT vSize OFFSET vSkip;
END //

-- 2: the same description, diameter and surface; 3: the same description, width, height and surface
CREATE FUNCTION PriceSettings_LogoMaxAreaTaken(pLogoMaxAreaID INT, pSupplierID INT, pWidth DOUBLE, pHeight DOUBLE, pDiameter DOUBLE,
  pSurface DOUBLE, pDescription VARCHAR(255)) RETURNS INT
READS SQL DATA
BEGIN
  IF pDiameter IS NOT NULL AND EXISTS (SELECT 1 FROM LogoMaxAreas a WHERE a.LogoMaxAreaID <> IFNULL(pLogoMaxAreaID, 0) AND a.SupplierID <=> pSupplierID
     AND a.Description <=> pDescription AND a.Diameter <=> pDiameter AND a.Surface <=> pSurface) THEN
    RETURN 2;
  END IF;
  IF pDiameter IS NULL AND EXISTS (SELECT 1 FROM LogoMaxAreas a WHERE a.LogoMaxAreaID <> IFNULL(pLogoMaxAreaID, 0) AND a.SupplierID <=> pSupplierID
     AND a.Description <=> pDescription AND a.Width <=> pWidth AND a.Height <=> pHeight AND a.Surface <=> pSurface) THEN
    RETURN 3;
  END IF;
  RETURN 0;
END //

CREATE PROCEDURE CreateLogoMaxArea(IN SupplierID INT, IN Width DOUBLE, IN Height DOUBLE, IN Diameter DOUBLE, IN Surface DOUBLE,
  IN Description VARCHAR(255), OUT LogoMaxAreaID INT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = PriceSettings_LogoMaxAreaTaken(NULL, SupplierID, Width, Height, Diameter, Surface, Description);
  IF RETURN_VALUE = 0 THEN
    INSERT INTO LogoMaxAreas (SupplierID, Width, Height, Diameter, Surface, Description)
    VALUES (SupplierID, Width, Height, Diameter, Surface, Description);
    SET LogoMaxAreaID = LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE UpdateLogoMaxArea(IN LogoMaxAreaID INT, IN Width DOUBLE, IN Height DOUBLE, IN Diameter DOUBLE, IN Surface DOUBLE,
  IN Description VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = PriceSettings_LogoMaxAreaTaken(LogoMaxAreaID, (SELECT a.SupplierID FROM LogoMaxAreas a WHERE a.LogoMaxAreaID = LogoMaxAreaID),
    Width, Height, Diameter, Surface, Description);
  IF RETURN_VALUE = 0 THEN
    UPDATE LogoMaxAreas a SET a.Width = Width, a.Height = Height, a.Diameter = Diameter, a.Surface = Surface, a.Description = Description
    WHERE a.LogoMaxAreaID = LogoMaxAreaID;
    SET RETURN_VALUE = IF(ROW_COUNT() > 0 OR EXISTS (SELECT 1 FROM LogoMaxAreas a WHERE a.LogoMaxAreaID = LogoMaxAreaID), 1, 0);
  END IF;
END //

CREATE PROCEDURE DeleteLogoMaxArea(IN LogoMaxAreaID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM LogoMaxAreas WHERE LogoMaxAreas.LogoMaxAreaID = LogoMaxAreaID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

-- SupplierPrintPrices

CREATE PROCEDURE GetSupplierPrintPrices(IN LanguageCode VARCHAR(10), IN PageSize INT, IN PageIndex INT, IN SupplierID INT, IN SupplierPrintPriceID INT,
  IN LogoTypeID INT, IN LogoMaxAreaID INT, IN NoOfColors INT, IN LogoPositionID INT, IN Description VARCHAR(255), IN HandlingCostTypeID INT,
  IN TargetCurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT pp.SupplierPrintPriceID, pp.SupplierID, pp.CurrencyID, pp.LogoTypeID, pp.NumberOfColors, pp.LogoPositionID, pp.LogoMaxAreaID, pp.Price,
         pp.ScreenChargesCost, pp.SetupCost, pp.HandlingCost, pp.HandlingCostTypeID, pp.ToolCost, s.Name AS SupplierName,
         COUNT(*) OVER () AS TotalItemsCount
  FROM SupplierPrintPrices pp LEFT JOIN Suppliers s ON s.SupplierID = pp.SupplierID
  WHERE (SupplierID IS NULL OR pp.SupplierID = SupplierID)
    AND (SupplierPrintPriceID IS NULL OR pp.SupplierPrintPriceID = SupplierPrintPriceID)
    AND (LogoTypeID IS NULL OR pp.LogoTypeID = LogoTypeID)
    AND (LogoMaxAreaID IS NULL OR pp.LogoMaxAreaID = LogoMaxAreaID)
    AND (NoOfColors IS NULL OR pp.NumberOfColors = NoOfColors)
    AND (LogoPositionID IS NULL OR pp.LogoPositionID = LogoPositionID)
    AND (HandlingCostTypeID IS NULL OR pp.HandlingCostTypeID = HandlingCostTypeID)
    AND (TargetCurrencyID IS NULL OR pp.CurrencyID = TargetCurrencyID)
    AND (Description IS NULL OR EXISTS (SELECT 1 FROM Translations t WHERE t.ObjectType = 'SupplierPrintPrices' AND t.ObjectID = pp.SupplierPrintPriceID
         AND t.PropertyName = 'PrintPriceDescription' AND t.PropertyValue LIKE CONCAT('%', Description, '%')
         AND (LanguageCode IS NULL OR t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode))))
  ORDER BY pp.SupplierPrintPriceID
  LIMIT vSize OFFSET vSkip;
  CALL PriceSettings_GetTranslations('SupplierPrintPrices');
END //

CREATE PROCEDURE PriceSettings_SaveSupplierPrintPrice(IN pID INT, IN pSupplierID INT, IN pCurrencyID INT, IN pPrintPrices LONGTEXT,
  IN pTranslations LONGTEXT, OUT pResult INT)
BEGIN
  DECLARE vID INT DEFAULT pID;
  IF EXISTS (SELECT 1
             FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
                  PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', Act VARCHAR(20) PATH '$.Action')) j
             LEFT JOIN Languages l ON l.Code = j.LanguageCode
             JOIN Translations t ON t.ObjectType = 'SupplierPrintPrices' AND t.PropertyName = j.PropertyName
               AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND t.PropertyValue = j.PropertyValue
             JOIN SupplierPrintPrices pp ON pp.SupplierPrintPriceID = t.ObjectID AND pp.SupplierID = pSupplierID
             WHERE j.PropertyName = 'PrintPriceDescription' AND IFNULL(j.Act, '') <> 'delete' AND t.ObjectID <> IFNULL(pID, 0)) THEN
    SET pResult = 2;
  ELSE
    IF vID IS NULL THEN
      INSERT INTO SupplierPrintPrices (SupplierID, CurrencyID, LogoTypeID, NumberOfColors, Price, ScreenChargesCost, SetupCost, HandlingCost,
        HandlingCostTypeID, ToolCost, LogoPositionID, LogoMaxAreaID)
      SELECT pSupplierID, pCurrencyID, j.LogoTypeID, j.NumberOfColors, j.Price, j.ScreenChargesCost, j.SetupCost, j.HandlingCost,
        j.HandlingCostTypeID, j.ToolCost, j.LogoPositionID, j.LogoMaxAreaID
      FROM JSON_TABLE(pPrintPrices, '$[0]' COLUMNS(LogoTypeID INT PATH '$.LogoTypeID', NumberOfColors INT PATH '$.NumberOfColors',
           Price DECIMAL(18,4) PATH '$.Price', ScreenChargesCost DECIMAL(18,4) PATH '$.ScreenChargesCost', SetupCost DECIMAL(18,4) PATH '$.SetupCost',
           HandlingCost DECIMAL(18,4) PATH '$.HandlingCost', HandlingCostTypeID INT PATH '$.HandlingCostTypeID', ToolCost DECIMAL(18,4) PATH '$.ToolCost',
           LogoPositionID INT PATH '$.LogoPositionID', LogoMaxAreaID INT PATH '$.LogoMaxAreaID')) j;
      SET vID = LAST_INSERT_ID();
    ELSE
      UPDATE SupplierPrintPrices pp
      JOIN JSON_TABLE(pPrintPrices, '$[0]' COLUMNS(LogoTypeID INT PATH '$.LogoTypeID', NumberOfColors INT PATH '$.NumberOfColors',
           Price DECIMAL(18,4) PATH '$.Price', ScreenChargesCost DECIMAL(18,4) PATH '$.ScreenChargesCost', SetupCost DECIMAL(18,4) PATH '$.SetupCost',
           HandlingCost DECIMAL(18,4) PATH '$.HandlingCost', HandlingCostTypeID INT PATH '$.HandlingCostTypeID', ToolCost DECIMAL(18,4) PATH '$.ToolCost',
           LogoPositionID INT PATH '$.LogoPositionID', LogoMaxAreaID INT PATH '$.LogoMaxAreaID')) j
      SET pp.SupplierID = pSupplierID, pp.CurrencyID = pCurrencyID, pp.LogoTypeID = j.LogoTypeID, pp.NumberOfColors = j.NumberOfColors,
          pp.Price = j.Price, pp.ScreenChargesCost = j.ScreenChargesCost, pp.SetupCost = j.SetupCost, pp.HandlingCost = j.HandlingCost,
          pp.HandlingCostTypeID = j.HandlingCostTypeID, pp.ToolCost = j.ToolCost, pp.LogoPositionID = j.LogoPositionID, pp.LogoMaxAreaID = j.LogoMaxAreaID
      WHERE pp.SupplierPrintPriceID = vID;
    END IF;
    CALL SaveTranslations('SupplierPrintPrices', vID, pTranslations, NULL);
    SET pResult = 1;
  END IF;
END //

CREATE PROCEDURE CreateSupplierPrintPrices(IN SupplierID INT, IN CurrencyID INT, IN PrintPricesTableParameter LONGTEXT,
  IN PrintPricesTranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  CALL PriceSettings_SaveSupplierPrintPrice(NULL, SupplierID, CurrencyID, PrintPricesTableParameter, PrintPricesTranslationsTableParameter, RETURN_VALUE);
END //

CREATE PROCEDURE UpdateSupplierPrintPrices(IN SupplierPrintPriceID INT, IN SupplierID INT, IN CurrencyID INT, IN PrintPricesTableParameter LONGTEXT,
  IN PrintPricesTranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = 0;
  IF EXISTS (SELECT 1 FROM SupplierPrintPrices pp WHERE pp.SupplierPrintPriceID = SupplierPrintPriceID) THEN
    CALL PriceSettings_SaveSupplierPrintPrice(SupplierPrintPriceID, SupplierID, CurrencyID, PrintPricesTableParameter,
      PrintPricesTranslationsTableParameter, RETURN_VALUE);
  END IF;
END //

CREATE PROCEDURE DeleteSupplierPrintPrices(IN SupplierPrintPriceID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM SupplierPrintPrices WHERE SupplierPrintPrices.SupplierPrintPriceID = SupplierPrintPriceID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
  DELETE FROM Translations WHERE ObjectType = 'SupplierPrintPrices' AND ObjectID = SupplierPrintPriceID;
END //

-- Supplier profits, EvraFen commissions, customer fees: each create starts a new period and ends the one before;
-- History = 1 lists every period, otherwise the one valid at Date (now when not given).

CREATE PROCEDURE GetSupplierProfitRates(IN SupplierID INT, IN CustomerID INT, IN History INT, IN Date DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT sp.SupplierProfitID, sp.SupplierID, s.Name AS SupplierName, sp.CustomerID, c.Name AS CustomerName, sp.ValidFrom, sp.ValidTo
  FROM SupplierProfits sp
  LEFT JOIN Suppliers s ON s.SupplierID = sp.SupplierID
  LEFT JOIN Customers c ON c.CustomerID = sp.CustomerID
  WHERE sp.SupplierID = SupplierID AND sp.CustomerID <=> CustomerID
    AND (IFNULL(History, 0) = 1 OR sp.ValidFrom <= IFNULL(Date, NOW()) AND IFNULL(Date, NOW()) < sp.ValidTo)
  ORDER BY sp.ValidFrom DESC, sp.SupplierProfitID DESC;
  SELECT r.SupplierProfitRateID, r.SupplierProfitID, r.Percentage, r.ProductPricePosition
  FROM SupplierProfitRates r JOIN SupplierProfits sp ON sp.SupplierProfitID = r.SupplierProfitID
  WHERE sp.SupplierID = SupplierID AND sp.CustomerID <=> CustomerID
  ORDER BY r.SupplierProfitID, r.ProductPricePosition;
END //

CREATE PROCEDURE CreateSupplierProfit(IN SupplierID INT, IN CustomerID INT, IN SupplierProfitRatesParameter LONGTEXT,
  OUT SupplierProfitID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vNow DATETIME DEFAULT NOW();
  UPDATE SupplierProfits sp SET sp.ValidTo = vNow
  WHERE sp.SupplierID = SupplierID AND sp.CustomerID <=> CustomerID AND sp.ValidTo > vNow;
  INSERT INTO SupplierProfits (SupplierID, CustomerID, ValidFrom, ValidTo) VALUES (SupplierID, CustomerID, vNow, '9999-12-31');
  SET SupplierProfitID = LAST_INSERT_ID();
  INSERT INTO SupplierProfitRates (SupplierProfitID, Percentage, ProductPricePosition)
  SELECT SupplierProfitID, j.Percentage, j.ProductPricePosition
  FROM JSON_TABLE(SupplierProfitRatesParameter, '$[*]' COLUMNS(Percentage DOUBLE PATH '$.Percentage', ProductPricePosition INT PATH '$.ProductPricePosition')) j;
END //

CREATE PROCEDURE GetEvraFenCommissionRates(IN CustomerID INT, IN History INT, IN Date DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT e.EvraFenCommissionID, e.CustomerID, c.Name AS CustomerName, e.ValidFrom, e.ValidTo
  FROM EvraFenCommissions e LEFT JOIN Customers c ON c.CustomerID = e.CustomerID
  WHERE e.CustomerID <=> CustomerID
    AND (IFNULL(History, 0) = 1 OR e.ValidFrom <= IFNULL(Date, NOW()) AND IFNULL(Date, NOW()) < e.ValidTo)
  ORDER BY e.ValidFrom DESC, e.EvraFenCommissionID DESC;
  SELECT r.EvraFenCommissionRateID, r.EvraFenCommissionID, r.Percentage, r.ProductPricePosition
  FROM EvraFenCommissionRates r JOIN EvraFenCommissions e ON e.EvraFenCommissionID = r.EvraFenCommissionID
  WHERE e.CustomerID <=> CustomerID
  ORDER BY r.EvraFenCommissionID, r.ProductPricePosition;
END //

CREATE PROCEDURE CreateEvraFenCommission(IN CustomerID INT, IN EvraFenCommissionRatesParameter LONGTEXT,
  OUT EvraFenCommissionID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vNow DATETIME DEFAULT NOW();
  UPDATE EvraFenCommissions e SET e.ValidTo = vNow WHERE e.CustomerID <=> CustomerID AND e.ValidTo > vNow;
  INSERT INTO EvraFenCommissions (CustomerID, ValidFrom, ValidTo) VALUES (CustomerID, vNow, '9999-12-31');
  SET EvraFenCommissionID = LAST_INSERT_ID();
  INSERT INTO EvraFenCommissionRates (EvraFenCommissionID, Percentage, ProductPricePosition)
  SELECT EvraFenCommissionID, j.Percentage, j.ProductPricePosition
  FROM JSON_TABLE(EvraFenCommissionRatesParameter, '$[*]' COLUMNS(Percentage DOUBLE PATH '$.Percentage', ProductPricePosition INT PATH '$.ProductPricePosition')) j;
END //

CREATE PROCEDURE GetCustomerFeeRates(IN CustomerID INT, IN ChildCustomerID INT, IN History INT, IN Date DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT f.CustomerFeeID, f.CustomerID, f.ChildCustomerID, f.ValidFrom, f.ValidTo
  FROM CustomerFee f
  WHERE f.CustomerID = CustomerID AND f.ChildCustomerID <=> ChildCustomerID
    AND (IFNULL(History, 0) = 1 OR f.ValidFrom <= IFNULL(Date, NOW()) AND IFNULL(Date, NOW()) < f.ValidTo)
  ORDER BY f.ValidFrom DESC, f.CustomerFeeID DESC;
  SELECT r.CustomerFeeRateID, r.CustomerFeeID, r.Percentage, r.ProductPricePosition
  FROM CustomerFeeRates r JOIN CustomerFee f ON f.CustomerFeeID = r.CustomerFeeID
  WHERE f.CustomerID = CustomerID AND f.ChildCustomerID <=> ChildCustomerID
  ORDER BY r.CustomerFeeID, r.ProductPricePosition;
END //

CREATE PROCEDURE CreateCustomerFee(IN CustomerID INT, IN ChildCustomerID INT, IN CustomerFeeRatesParameter LONGTEXT,
  OUT CustomerFeeID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vNow DATETIME DEFAULT NOW();
  UPDATE CustomerFee f SET f.ValidTo = vNow WHERE f.CustomerID = CustomerID AND f.ChildCustomerID <=> ChildCustomerID AND f.ValidTo > vNow;
  INSERT INTO CustomerFee (CustomerID, ChildCustomerID, ValidFrom, ValidTo) VALUES (CustomerID, ChildCustomerID, vNow, '9999-12-31');
  SET CustomerFeeID = LAST_INSERT_ID();
  INSERT INTO CustomerFeeRates (CustomerFeeID, Percentage, ProductPricePosition)
  SELECT CustomerFeeID, j.Percentage, j.ProductPricePosition
  FROM JSON_TABLE(CustomerFeeRatesParameter, '$[*]' COLUMNS(Percentage DOUBLE PATH '$.Percentage', ProductPricePosition INT PATH '$.ProductPricePosition')) j;
END //

-- TransportationHandlingCostPrices: a new price per customer and currency ends the one before

CREATE PROCEDURE GetTransportationHandlingCostPrices(IN CustomerID INT, IN CurrencyID INT, IN Date DATETIME, IN History INT, IN ProductID INT,
  OUT RETURN_VALUE INT)
BEGIN
  -- unread: ProductID (a handling cost price is the customer's in a currency, the same for each product)
  -- a customer without a price in force in the currency asked has its price in another currency converted into it
  SELECT h.TransportationHandlingCostPriceID, h.CustomerID, c.Name AS CustomerName,
         ConvertAmount(h.CustomerID, h.CurrencyID, CurrencyID, h.PricePerOrderItem) AS PricePerOrderItem,
         ConvertAmount(h.CustomerID, h.CurrencyID, CurrencyID, h.MinimumPricePerSuborder) AS MinimumPricePerSuborder,
         cu.CurrencyID, cu.Code AS CurrencyCode, h.ValidFrom, h.ValidTo, IFNULL(v.Percentage, 0) AS VATPercentage
  FROM TransportationHandlingCostPrices h
  LEFT JOIN Customers c ON c.CustomerID = h.CustomerID
  LEFT JOIN Currencies cu ON cu.CurrencyID = IFNULL(CurrencyID, h.CurrencyID)
  LEFT JOIN VATRates v ON v.CountryAlpha2Code = c.Country AND IFNULL(Date, NOW()) BETWEEN v.ValidFrom AND v.ValidTo
  WHERE (CustomerID IS NULL OR h.CustomerID = CustomerID)
    AND (CurrencyID IS NULL OR h.CurrencyID = CurrencyID
         OR IFNULL(History, 0) = 0 AND NOT EXISTS (SELECT 1 FROM TransportationHandlingCostPrices o WHERE o.CustomerID = h.CustomerID
           AND o.CurrencyID = CurrencyID AND o.ValidFrom <= IFNULL(Date, NOW()) AND IFNULL(Date, NOW()) < o.ValidTo))
    AND (IFNULL(History, 0) = 1 OR h.ValidFrom <= IFNULL(Date, NOW()) AND IFNULL(Date, NOW()) < h.ValidTo)
  ORDER BY h.CustomerID, h.CurrencyID, h.ValidFrom DESC, h.TransportationHandlingCostPriceID DESC;
END //

CREATE PROCEDURE CreateTransportationHandlingCostPrice(IN CustomerID INT, IN PricePerOrderItem DECIMAL(18,4), IN MinimumPricePerSuborder DECIMAL(18,4),
  IN CurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vNow DATETIME DEFAULT NOW();
  DECLARE EXIT HANDLER FOR SQLEXCEPTION SET RETURN_VALUE = -1;
  INSERT INTO TransportationHandlingCostPrices (CustomerID, PricePerOrderItem, MinimumPricePerSuborder, CurrencyID, ValidFrom, ValidTo)
  VALUES (CustomerID, PricePerOrderItem, MinimumPricePerSuborder, CurrencyID, vNow, '9999-12-31');
  UPDATE TransportationHandlingCostPrices h SET h.ValidTo = vNow
  WHERE h.CustomerID = CustomerID AND h.CurrencyID = CurrencyID AND h.ValidTo > vNow AND h.TransportationHandlingCostPriceID <> LAST_INSERT_ID();
  SET RETURN_VALUE = 0;
END //

DELIMITER ;
