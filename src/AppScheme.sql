CREATE TABLE IF NOT EXISTS 方案定义表 (方案编号 INT, 方案名称 TEXT, 触动关系 INT, 方案状态 INT, 默认动作描述 TEXT);
CREATE TABLE IF NOT EXISTS 方案触动表 (方案编号 INT, 图素ID INT, 触动描述 TEXT, 触动数据 TEXT);
CREATE TABLE IF NOT EXISTS 方案动作表 (方案编号 INT, 图素ID INT, 执行类型 INT, 动作延时 INT, 动作描述 TEXT, 动作数据 TEXT);
CREATE TABLE IF NOT EXISTS 方案执行记录表 (方案编号 INT, 日期时间 TEXT, 联动确认操作员 TEXT);
