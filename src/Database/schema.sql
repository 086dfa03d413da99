-- Схема базы dbwork и начальные данные для всех запросов DatabaseManager.

-- Пароли хранятся хешами bcrypt: crypt() и gen_salt() из pgcrypto.
CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE customer (
    customer_id serial PRIMARY KEY,
    last_name   varchar(50) NOT NULL,
    first_name  varchar(50) NOT NULL,
    middle_name varchar(50),
    phone       varchar(20) NOT NULL UNIQUE,
    password    varchar(60) NOT NULL,
    role        varchar(20) NOT NULL DEFAULT 'customer'
);

CREATE TABLE address (
    address_id   serial PRIMARY KEY,
    city         varchar(50) NOT NULL,
    street       varchar(100) NOT NULL,
    house_number varchar(10) NOT NULL,
    building     varchar(10)
);

-- Employee хранит даты строками и передаёт их строками, поэтому столбцы дат текстовые.
CREATE TABLE employee (
    employee_id  serial PRIMARY KEY,
    last_name    varchar(50) NOT NULL,
    first_name   varchar(50) NOT NULL,
    middle_name  varchar(50),
    emp_position varchar(50),
    phone        varchar(20),
    birth_date   text,
    hire_date    text,
    passport     varchar(20)
);

CREATE TABLE garage (
    garage_id     serial PRIMARY KEY,
    garage_number integer NOT NULL UNIQUE,
    address_id    integer REFERENCES address (address_id),
    manager_id    integer REFERENCES employee (employee_id)
);

CREATE TABLE carmodel (
    model_id     serial PRIMARY KEY,
    model_name   varchar(50) NOT NULL,
    manufacturer varchar(50) NOT NULL,
    body_type    varchar(30),
    car_class    varchar(30)
);

CREATE TABLE vehicle (
    license_plate varchar(15) PRIMARY KEY,
    engine_number varchar(30),
    model_id      integer REFERENCES carmodel (model_id),
    garage_id     integer REFERENCES garage (garage_id)
);

-- license_plate: машина, на которой работает водитель (нужна представлению driverinfo).
CREATE TABLE driver (
    driver_id        serial PRIMARY KEY,
    employee_id      integer NOT NULL REFERENCES employee (employee_id),
    driver_license   varchar(20) NOT NULL,
    license_category varchar(10) NOT NULL,
    garage_id        integer REFERENCES garage (garage_id),
    license_plate    varchar(15) REFERENCES vehicle (license_plate)
);

CREATE TABLE orders (
    order_id               serial PRIMARY KEY,
    created_date           date NOT NULL DEFAULT CURRENT_DATE,
    status                 varchar(20) NOT NULL,
    pickup_datetime        timestamp,
    customer_id            integer NOT NULL REFERENCES customer (customer_id),
    pickup_address_id      integer REFERENCES address (address_id),
    destination_address_id integer REFERENCES address (address_id),
    license_plate          varchar(15) REFERENCES vehicle (license_plate),
    driver_id              integer REFERENCES driver (driver_id),
    description            text
);

CREATE VIEW driverinfo AS
SELECT trim(e.last_name || ' ' || e.first_name || ' ' || coalesce(e.middle_name, '')) AS full_name,
       e.emp_position,
       d.driver_license,
       d.license_category,
       g.garage_number,
       a.city || ', ' || a.street || ', ' || a.house_number AS garage_address,
       v.license_plate,
       cm.model_name,
       cm.manufacturer
FROM driver d
JOIN employee e ON d.employee_id = e.employee_id
LEFT JOIN garage g ON d.garage_id = g.garage_id
LEFT JOIN address a ON g.address_id = a.address_id
LEFT JOIN vehicle v ON d.license_plate = v.license_plate
LEFT JOIN carmodel cm ON v.model_id = cm.model_id;

-- Водители гаража по его номеру (garage_number), а не по garage_id.
CREATE FUNCTION getDriversByGarage(garagenum integer) RETURNS SETOF driverinfo
LANGUAGE sql STABLE AS $$
    SELECT * FROM driverinfo WHERE garage_number = garagenum
$$;

INSERT INTO customer (last_name, first_name, middle_name, phone, password, role) VALUES
('Администратор', 'Системы', NULL, '79000000001', crypt('admin', gen_salt('bf')), 'admin'),
('Петров', 'Пётр', 'Петрович', '79000000002', crypt('client', gen_salt('bf')), 'customer');

INSERT INTO address (city, street, house_number, building) VALUES
('Москва', 'Ленина', '5', '2'),
('Москва', 'Тверская', '12', NULL),
('Москва', 'Профсоюзная', '40', NULL),
('Москва', 'Складская', '3', '1');

INSERT INTO employee (last_name, first_name, middle_name, emp_position, phone, birth_date, hire_date, passport) VALUES
('Сидоров', 'Алексей', 'Иванович', 'Начальник гаража', '79001110001', '1975-03-14', '2010-06-01', '4510 123456'),
('Кузнецов', 'Игорь', 'Петрович', 'Начальник гаража', '79001110002', '1980-07-22', '2012-02-15', '4511 234567'),
('Иванов', 'Сергей', 'Николаевич', 'Водитель', '79001110003', '1985-11-02', '2015-04-10', '4512 345678'),
('Смирнов', 'Дмитрий', NULL, 'Водитель', '79001110004', '1990-01-30', '2018-09-03', '4513 456789'),
('Волков', 'Андрей', 'Сергеевич', 'Водитель', '79001110005', '1988-05-17', '2019-11-20', '4514 567890');

INSERT INTO garage (garage_number, address_id, manager_id) VALUES
(10, 3, 1),
(20, 4, 2);

INSERT INTO carmodel (model_name, manufacturer, body_type, car_class) VALUES
('Газель Next', 'ГАЗ', 'фургон', 'N1'),
('5490', 'КАМАЗ', 'тягач', 'N3');

INSERT INTO vehicle (license_plate, engine_number, model_id, garage_id) VALUES
('А123ВС77', 'ENG-0001', 1, 1),
('В456ЕК77', 'ENG-0002', 2, 1),
('С789МН77', 'ENG-0003', 1, 2);

INSERT INTO driver (employee_id, driver_license, license_category, garage_id, license_plate) VALUES
(3, '7701 100001', 'B, C', 1, 'А123ВС77'),
(4, '7701 100002', 'C, E', 1, 'В456ЕК77'),
(5, '7701 100003', 'B', 2, 'С789МН77');

INSERT INTO orders (created_date, status, pickup_datetime, customer_id, pickup_address_id, destination_address_id, license_plate, driver_id, description) VALUES
('2026-12-01', 'выполнен', '2026-12-02 09:00', 2, 1, 2, 'А123ВС77', 1, 'Перевозка мебели'),
('2026-12-10', 'новый', '2026-12-15 14:30', 2, 2, 1, 'С789МН77', 3, 'Доставка оборудования');
