/*
 * Prints what LANVOTO.ComDBReadinfo returns, then CheckDog results with and without an argument.
 */
using System;
using Dog;

// 示例：读取加密狗信息，再做试验环境和正式环境的加密狗检查
Console.WriteLine(LANVOTO.ComDBReadinfo());
Console.WriteLine(LANVOTO.CheckDog("comdb"));
Console.WriteLine(LANVOTO.CheckDog());
