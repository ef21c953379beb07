/*
 * Adds one lucky-number configuration, prints up to ten configurations with the highest IDs first
 * and the total count, then prints the new configuration's numbers in ascending order.
 */
using System;
using CEntities;
using IApplication.LuckyNumber;
using LuckyNum;

ILuckyNumDAL dal = new LuckyNumDAL();
var config = new L_LuckyNumConfig { SubjectID = 1, BNumber = 100, ENumber = 200, StepSize = 10 };
dal.addLuckyNumConfig(config);
int totalCount;
foreach (var p in dal.getPaggingLuckyNumConfig(new PagingParams { Limit = 10, Sort = "ConfigID", Dir = "desc" }, out totalCount))
{
    Console.WriteLine(p.ConfigID + ": " + p.BNumber + "-" + p.ENumber);
}
Console.WriteLine("Total: " + totalCount);
// config.ConfigID is read after the add, so this relies on addLuckyNumConfig writing the generated
// key back into the object.
foreach (var n in dal.getAllLuckyNum(config.ConfigID, "Number", "asc"))
{
    Console.WriteLine("Number: " + n.Number);
}
