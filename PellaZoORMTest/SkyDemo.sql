-- SkyDemo: the demo program's database, with made-up data. The build turns it into SkyDemo.mdb
-- beside the program (a SQLite file, opened through the OleDb stand-in in stubs/OleDb).
CREATE TABLE Customers (
   CustomerID TEXT PRIMARY KEY,
   CompanyName TEXT,
   ContactName TEXT,
   ContactTitle TEXT,
   Address TEXT,
   City TEXT,
   Region TEXT,
   PostalCode TEXT,
   Country TEXT,
   Phone TEXT,
   Fax TEXT,
   Email TEXT,
   WebSite TEXT
);

CREATE TABLE Orders (
   OrderID INTEGER PRIMARY KEY,
   CustomerID TEXT REFERENCES Customers (CustomerID),
   EmployeeID INTEGER,
   OrderDate DATETIME,
   RequireDate DATETIME,
   ShippedDate DATETIME,
   ShipVia INTEGER,
   Freight DECIMAL,
   ShipName TEXT,
   ShipAddress TEXT,
   ShipCity TEXT,
   ShipRegion TEXT,
   ShipPostalCode TEXT,
   ShipCountry TEXT
);

INSERT INTO Customers VALUES ('BLUEF', 'Blue Fern Traders', 'Ada Marsh', 'Owner', '12 Harbour Road', 'Portsmouth', 'Hampshire', 'PO1 2AB', 'UK', '023-555-0101', '023-555-0102', 'ada@bluefern.example', 'www.bluefern.example');
INSERT INTO Customers VALUES ('CEDAR', 'Cedar Hill Foods', 'Ben Ortiz', 'Buyer', '88 Cedar Lane', 'Springfield', 'IL', '62701', 'USA', '217-555-0188', NULL, 'ben@cedarhill.example', NULL);
INSERT INTO Customers VALUES ('KITEW', 'Kite Works', 'Chen Li', 'Manager', '5 Wind Street', 'Shanghai', NULL, '200000', 'China', '021-555-0123', NULL, 'chen@kiteworks.example', 'www.kiteworks.example');
INSERT INTO Customers VALUES ('NORDS', 'Nordic Sails', 'Dag Holm', 'Sales Agent', 'Bryggen 3', 'Bergen', NULL, '5003', 'Norway', '55-555-010', NULL, NULL, NULL);

INSERT INTO Orders VALUES (10001, 'BLUEF', 1, '2026-01-05 00:00:00', '2026-01-19 00:00:00', '2026-01-09 00:00:00', 1, 32.38, 'Blue Fern Traders', '12 Harbour Road', 'Portsmouth', 'Hampshire', 'PO1 2AB', 'UK');
INSERT INTO Orders VALUES (10002, 'BLUEF', 2, '2026-02-11 00:00:00', '2026-02-25 00:00:00', '2026-02-14 00:00:00', 2, 11.61, 'Blue Fern Traders', '12 Harbour Road', 'Portsmouth', 'Hampshire', 'PO1 2AB', 'UK');
INSERT INTO Orders VALUES (10003, 'CEDAR', 1, '2026-03-02 00:00:00', '2026-03-16 00:00:00', '2026-03-06 00:00:00', 3, 65.83, 'Cedar Hill Foods', '88 Cedar Lane', 'Springfield', 'IL', '62701', 'USA');
INSERT INTO Orders VALUES (10004, 'KITEW', 3, '2026-03-20 00:00:00', '2026-04-03 00:00:00', '2026-03-25 00:00:00', 1, 41.34, 'Kite Works', '5 Wind Street', 'Shanghai', NULL, '200000', 'China');
