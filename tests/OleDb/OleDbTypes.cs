// 001、002、004 各以源码编入 stubs/OleDb 的 OleDb 替身（公开类型），测试中的 OleDb 类型名因而在
// System.Data 与这些程序集之间有歧义（CS0433）：一律指向 001 的那一份，可直接交给 001 的方法。
extern alias site;

global using OleDbConnection = site::System.Data.OleDb.OleDbConnection;
global using OleDbCommand = site::System.Data.OleDb.OleDbCommand;
global using OleDbParameter = site::System.Data.OleDb.OleDbParameter;
global using OleDbType = site::System.Data.OleDb.OleDbType;
global using OleDbDataAdapter = site::System.Data.OleDb.OleDbDataAdapter;
global using OleDbDataReader = site::System.Data.OleDb.OleDbDataReader;
global using OleDbTransaction = site::System.Data.OleDb.OleDbTransaction;
global using OleDbException = site::System.Data.OleDb.OleDbException;
