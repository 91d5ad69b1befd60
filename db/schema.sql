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
