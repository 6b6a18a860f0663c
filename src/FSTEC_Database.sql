-- Схема базы данных FSTEC_Database.db. Все столбцы TEXT, порядок столбцов важен:
-- программа читает строки по позиции. Файл .db собирается командой:
--   sqlite3 FSTEC_Database.db < FSTEC_Database.sql

CREATE TABLE Employees ("ФИО" TEXT, "Идентификационный номер" TEXT PRIMARY KEY, "Стаж" TEXT, "Уровень доступа" TEXT,
    "Конфиденциальная информация" TEXT, "Служебная тайна" TEXT, "Коммерческая тайна" TEXT, "Государственная тайна" TEXT);

CREATE TABLE Resources ("Название" TEXT, "Идентификационный номер" TEXT PRIMARY KEY, "Восстанавливаемость" TEXT, "Ценность" TEXT,
    "Цена" TEXT, "Критичность" TEXT, "Категория" TEXT, "Гриф" TEXT);

CREATE TABLE MaterialResources ("Название" TEXT, "Идентификационный номер" TEXT PRIMARY KEY, "Владелец" TEXT, "Категория" TEXT,
    "Количество" TEXT, "Цена" TEXT, "Восстанавливаемость" TEXT, "Критичность" TEXT, "Гриф" TEXT);

CREATE TABLE SoftwareAssets ("Id" TEXT PRIMARY KEY, "Наименование" TEXT, "Вендор" TEXT, "Версия" TEXT, "Количество копий" TEXT,
    "Цена" TEXT, "Тип ПО" TEXT, "Класс стабильности" TEXT, "Класс критичности" TEXT, "Тип лицензии" TEXT,
    "Уровень защищенности" TEXT, "Уровень надежности" TEXT, "Открытый исходный код" TEXT, "Взломанное ПО" TEXT);

CREATE TABLE ThreatsList ("Идентификатор УБИ" TEXT PRIMARY KEY, "Наименование УБИ" TEXT, "Описание" TEXT, "Источник угрозы" TEXT,
    "Объект воздействия" TEXT, "Нарушение конфиденциальности" TEXT, "Нарушение целостности" TEXT, "Нарушение доступности" TEXT);

CREATE TABLE VulnsList ("Идентификатор" TEXT PRIMARY KEY, "Наименование уязвимости" TEXT, "Описание уязвимости" TEXT, "Вендор ПО" TEXT,
    "Название ПО" TEXT, "Версия ПО" TEXT, "Тип ПО" TEXT, "Уровень опасности уязвимости" TEXT);

CREATE TABLE MaterAsset_OtherAssets (Ma_name TEXT, Ma_id TEXT, Oia_name TEXT, Oia_id TEXT, Count TEXT);

CREATE TABLE Asset_Significance (Asset_Id TEXT, Asset_Name TEXT, Significance TEXT);

CREATE TABLE Asset_Threat (Asset_Id TEXT, Asset_Name TEXT, Threat_Id TEXT, Threat_Name TEXT, Intruders TEXT, Consequences TEXT,
    Crit_lvl TEXT, Probability TEXT, Frequency TEXT, Significance TEXT);

CREATE TABLE Asset_Threat_Vuln_Scenario (Asset_Id TEXT, Asset_Name TEXT, Threat_Id TEXT, Threat_Name TEXT, Id_tactic_numValue TEXT,
    NameValue TEXT, Vendor_techniqueValue TEXT, Vuln_or_Scenario TEXT, P_parameter TEXT, D_parameter TEXT,
    Statistic_Probability TEXT, Parameterized_Probability TEXT, Danger_lvl TEXT, Significance TEXT);

CREATE TABLE AssetThreatRisks (Asset_Id TEXT, Asset_Name TEXT, Threat_Id TEXT, Threat_Name TEXT, GRIF_general_risk TEXT,
    GRIF_integrity_risk TEXT, GRIF_availability_risk TEXT, GRIF_confidentiality_risk TEXT,
    Fuzzy_Logic_Average_Risk TEXT, Fuzzy_Logic_Max_Risk TEXT);

CREATE TABLE AssetRisks (Asset_Id TEXT, Asset_Name TEXT, GRIF_general_risk TEXT,
    GRIF_integrity_risk TEXT, GRIF_availability_risk TEXT, GRIF_confidentiality_risk TEXT,
    Fuzzy_Logic_Average_Risk TEXT, Fuzzy_Logic_Max_Risk TEXT);

CREATE TABLE AssetThreatVulnFuzzyLogicRisk (Asset_Id TEXT, Asset_Name TEXT, Threat_Id TEXT, Threat_Name TEXT,
    Id_tactic_numValue TEXT, NameValue TEXT, Vendor_techniqueValue TEXT, FuzzyLogicRisk TEXT);

CREATE TABLE FuzzyLogicSettings (Type TEXT, Variable TEXT, LvlNumber TEXT);

CREATE TABLE FuzzyLogicAccessorFunctions (Variable_type TEXT, Term_set TEXT, AccessorFunctionType TEXT,
    Param_a TEXT, Param_b TEXT, Param_c TEXT, Param_d TEXT);

CREATE TABLE FuzzyLogicRules (ThreatTermSet TEXT, VulnTermSet TEXT, ValueTermSet TEXT, RiskTermSet TEXT);
