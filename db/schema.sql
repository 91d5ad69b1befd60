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
