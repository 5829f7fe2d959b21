-- 例子的表和样本数据: 物料、客户、销售订单和库存报表
set names utf8mb4;
drop table if exists ProductType, Product, Customer, SaleOrder, SaleOrderDetail, ProductAccount, ProductAccountDetail;
create table ProductType (TypeID varchar(20) primary key, ParentID varchar(20), TypeName varchar(50));
insert into ProductType values ('01', null, '原料'), ('0101', '01', '金属'), ('0102', '01', '塑料'), ('02', null, '成品');
create table Product (ProductID varchar(20) primary key, ProductName varchar(50), TypeID varchar(20),
  Price1 decimal(18,2), Price2 decimal(18,2), Price3 decimal(18,2), Price4 decimal(18,2));
insert into Product values ('P01', '钢板', '0101', 10, 11, 12, 13), ('P02', '铝板', '0101', 20, 21, 22, 23),
  ('P03', '塑料粒', '0102', 5, 6, 7, 8), ('P04', '螺丝', '0101', 1, 1.1, 1.2, 1.3), ('P05', '成品柜', '02', 800, 820, 850, 900);
create table Customer (CustomerID varchar(20) primary key, CustomerName varchar(50), Address varchar(100), IsRed tinyint(1) not null default 0);
insert into Customer values ('C01', '华东贸易', '上海', 0), ('C02', '北方机电', '北京', 0), ('C03', '南方五金(停用)', '广州', 1);
create table SaleOrder (SaleOrderID varchar(20) primary key, StorehouseID varchar(20), CustomerID varchar(20), CustomerName varchar(50));
insert into SaleOrder values ('SO001', 'S01', null, null);
create table SaleOrderDetail (SaleOrderID varchar(20) not null, ProductID varchar(20) not null, ProductName varchar(50),
  Quantity decimal(18,2), Price decimal(18,2), primary key (SaleOrderID, ProductID));
insert into SaleOrderDetail values ('SO001', 'P02', '铝板', 5, 20);
delete from ProductBalance;
insert into ProductBalance values ('P01', 100), ('P02', 50), ('P03', 30), ('P04', 1000);
delete from StorehouseBalance;
insert into StorehouseBalance values ('S01', 'P01', 40), ('S01', 'P02', 20), ('S01', 'P04', 300), ('S02', 'P01', 60), ('S02', 'P03', 30);
create table ProductAccount (ProductID varchar(20) primary key, ProductName varchar(50),
  InQuantity decimal(18,2), OutQuantity decimal(18,2), PlanQuantity decimal(18,2));
insert into ProductAccount values ('P01', '钢板', 100, 30, 120), ('P02', '铝板', -10, 20, 40), ('P03', '塑料粒', 50, -5, 60);
create table ProductAccountDetail (SheetID varchar(20) not null, ProductID varchar(20) not null,
  Quantity decimal(18,2), Price decimal(18,2), IsRed tinyint(1) not null default 0, primary key (SheetID, ProductID));
insert into ProductAccountDetail values ('RK001', 'P01', 100, 10, 0), ('TH001', 'P01', 30, 10, 1), ('RK002', 'P03', 50, 6, 0);
