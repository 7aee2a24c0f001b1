// Files of 053 and 058 name the class after `using static QuaveFen.ModbusSecurityManager;` alone.
global using ModbusSecurityManager = QuaveFen.ModbusSecurityManager;
