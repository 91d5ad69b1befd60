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

-- PxSuperGrid and PxSmartGrid (issue 8); id and id_city: one column name begins another's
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
