-- The schema the example site and the tests share.
CREATE SEQUENCE seq_city_id START WITH 100;
CREATE TABLE city (
  city_id INT NOT NULL PRIMARY KEY,
  name VARCHAR(40) NOT NULL
);
INSERT INTO city VALUES (1, 'Bratislava'), (2, 'Praha'), (3, 'Wien');

CREATE SEQUENCE seq_person_id START WITH 100;
CREATE TABLE person (
  person_id INT NOT NULL PRIMARY KEY,
  name VARCHAR(40) NOT NULL,
  note TEXT,
  born DATE,
  salary DECIMAL(10,2),
  photo BLOB,
  active CHAR(1),
  city_id INT
);
INSERT INTO person VALUES
  (1, 'Anna', 'First row', '1980-01-15', 1200.50, NULL, 'Y', 1),
  (2, 'Boris', 'Second row', '1975-06-30', 980.00, NULL, 'N', 2),
  (3, 'Cyril', NULL, NULL, NULL, NULL, 'Y', 3);

-- PxFilterView's cascading list: shops in towns, a town's region in its numbered fields note1/region1.
CREATE TABLE flt_region (region_id INT NOT NULL PRIMARY KEY, name VARCHAR(40) NOT NULL);
INSERT INTO flt_region VALUES (1, 'North'), (2, 'South');
CREATE TABLE flt_town (town_id INT NOT NULL PRIMARY KEY, name VARCHAR(40) NOT NULL, note1 VARCHAR(40), region1 INT);
INSERT INTO flt_town VALUES (1, 'Alpha', NULL, 1), (2, 'Beta', NULL, 2), (3, 'Gamma', NULL, 1);
CREATE TABLE flt_shop (shop_id INT NOT NULL PRIMARY KEY, name VARCHAR(40) NOT NULL, town_id INT);
INSERT INTO flt_shop VALUES (1, 'Bakery', 1), (2, 'Butcher', 2), (3, 'Florist', 3);

-- Lookups: code lists (lk_color, lk_region) and lk_item, whose rows the tests write (one row a test)
CREATE TABLE lk_color (
  color_id INT NOT NULL PRIMARY KEY,
  color_name VARCHAR(20) NOT NULL
);
INSERT INTO lk_color VALUES (1, 'Red'), (2, 'DarkRed'), (3, 'Green');
CREATE TABLE lk_region (
  region_id INT NOT NULL PRIMARY KEY,
  country_code CHAR(2) NOT NULL,
  country_name VARCHAR(20) NOT NULL,
  region_code VARCHAR(4) NOT NULL,
  region_name VARCHAR(20) NOT NULL
);
INSERT INTO lk_region VALUES (1, 'SK', 'Slovakia', 'BA', 'Bratislava'), (2, 'SK', 'Slovakia', 'KE', 'Kosice'),
  (3, 'CZ', 'Czechia', 'PR', 'Praha'), (4, 'CZ', 'Czechia', 'BR', 'Brno');
CREATE SEQUENCE seq_item_id START WITH 100;
CREATE TABLE lk_item (
  item_id INT NOT NULL PRIMARY KEY,
  name VARCHAR(40) NOT NULL,
  city_id INT,
  color_id INT,
  paint VARCHAR(20) NOT NULL,
  tags VARCHAR(100),
  size_code CHAR(1),
  active CHAR(1),
  doc VARCHAR(40),
  country_code CHAR(2),
  region_code VARCHAR(4)
);

-- PxGreatRepeater: a contact's numbered fields, up to three rows of phone (PxEdit), city (code list, PxComboBox),
-- met (date, PxJSDatePicker) and town (key of the fly combo place, PxFlyComboBox).
CREATE SEQUENCE seq_contact_id START WITH 100;
CREATE TABLE contact (
  contact_id INT NOT NULL PRIMARY KEY,
  name VARCHAR(40) NOT NULL,
  phone1 VARCHAR(12), phone2 VARCHAR(12), phone3 VARCHAR(12),
  city1 INT, city2 INT, city3 INT,
  met1 DATE, met2 DATE, met3 DATE,
  town1 INT, town2 INT, town3 INT
);
INSERT INTO contact VALUES
  (1, 'Eva', '111', NULL, '333', 1, NULL, 3, '2020-01-02', NULL, NULL, 2, NULL, NULL),
  (2, 'Filip', '200', NULL, NULL, 2, NULL, NULL, '2019-03-04', NULL, NULL, 1, NULL, NULL),
  (3, 'Greta', '301', '302', NULL, NULL, NULL, NULL, NULL, '2018-01-01', NULL, 1, 2, NULL);

-- PxSuperGrid and PxSmartGrid; id and id_city: one column name begins another's
CREATE SEQUENCE seq_idgadget START WITH 100;
CREATE TABLE gadget (
  id INT NOT NULL PRIMARY KEY,
  name VARCHAR(40) NOT NULL,
  made DATE,
  price DECIMAL(10,2),
  id_city INT,
  active CHAR(1)
);
INSERT INTO gadget VALUES
  (1, 'Anvil', '2020-03-01', 10.50, 1, 'Y'), (2, 'Bolt & <Nut>', '2021-04-02', 0.20, 2, 'Y'),
  (3, 'Clamp', '2019-05-03', 7.00, 3, 'Y'), (4, 'Drill', '2022-06-04', 55.00, 1, 'Y'),
  (5, 'Easel', NULL, NULL, NULL, 'N'), (6, 'File', '2018-07-05', 3.30, 2, 'Y'),
  (7, 'Gauge', '2023-08-06', 12.00, 3, 'N'), (8, 'Hammer', '2017-09-07', 9.90, 1, 'Y'),
  (9, 'Ink', '2016-10-08', 1.25, 2, 'Y');
