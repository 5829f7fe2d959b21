-- 库存余额: Query.SelectProductLoad 读取的两张表
create table if not exists ProductBalance (
  ProductID varchar(20) not null primary key,
  BalQuantity decimal(18,2)
);
create table if not exists StorehouseBalance (
  StorehouseID varchar(20) not null,
  ProductID varchar(20) not null,
  BalQuantity decimal(18,2),
  primary key (StorehouseID, ProductID)
);
