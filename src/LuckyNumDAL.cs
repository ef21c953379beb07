/*
 * Data access for lucky-number configurations and the numbers listed under them, built on one
 * Entity Framework context. Reads go through the views v_L_LuckyNumConfig and v_L_LuckyNum, with
 * change tracking off. Writes load rows from the L_LuckyNumConfig set, change them and persist
 * with SaveChanges. Caller-supplied sort field and direction pass through buildOrder before
 * reaching the string OrderBy. Paged reads count the ordered query first, then skip and take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CEntities;
using System.Linq.Expressions;
using System.Data.Entity.Core.Objects;
using IApplication.LuckyNumber;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq.Dynamic.Core;

namespace LuckyNum
{
    public class LuckyNumDAL : ILuckyNumDAL
    {
        /// <summary>
        /// Created once per instance and shared by every method, so entities attached by an add,
        /// update or delete stay attached for later calls on the same instance.
        /// </summary>
        private CDBEntities context;

        public LuckyNumDAL()
        {
            context = new CDBEntities();
            // Views are read-only here, so change tracking is turned off for them.
            context.v_L_LuckyNum.MergeOption = MergeOption.NoTracking;
            context.v_L_LuckyNumConfig.MergeOption = MergeOption.NoTracking;
        }

        /// <summary>
        /// Same setup as the parameterless constructor but against the given connection string;
        /// both must set NoTracking on the two views.
        /// </summary>
        public LuckyNumDAL(string connectionString)
        {
            context = new CDBEntities(connectionString);
            context.v_L_LuckyNum.MergeOption = MergeOption.NoTracking;
            context.v_L_LuckyNumConfig.MergeOption = MergeOption.NoTracking;
        }

        /// <summary>
        /// Accepts only an identifier (a letter or underscore, then letters, digits or underscores)
        /// and a blank or asc/desc direction in any case; anything else throws ArgumentException.
        /// Example: sort "ConfigID" with dir " DESC " gives "it.ConfigID DESC". A null dir gives
        /// "it.ConfigID " with a trailing space. A null sort becomes an empty string, fails the
        /// pattern and throws.
        /// </summary>
        private static string buildOrder(object sort, object dir)
        {
            string field = Convert.ToString(sort);
            string direction = (Convert.ToString(dir) ?? "").Trim();
            if (!Regex.IsMatch(field ?? "", @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                throw new ArgumentException("Invalid sort field: " + field);
            }
            // A blank direction is allowed and leaves the ordering direction to its default.
            if (direction.Length > 0 && !Regex.IsMatch(direction, @"^(?i:asc|desc)$"))
            {
                throw new ArgumentException("Invalid sort direction: " + direction);
            }
            return "it." + field + " " + direction;
        }

        /// <summary>
        /// totalCount is taken before Skip/Take, so it counts every config row, not just the page.
        /// Start and Limit are used as given. The ordering comes before Skip because LINQ to
        /// Entities needs a sorted sequence to skip.
        /// </summary>
        public List<v_L_LuckyNumConfig> getPaggingLuckyNumConfig(PagingParams pgp, out int totalCount)
        {
            var query = from p in context.v_L_LuckyNumConfig.OrderBy(buildOrder(pgp.Sort, pgp.Dir))
                        select p;
            totalCount = query.Count();
            return query.Skip(pgp.Start).Take(pgp.Limit).ToList();
        }

        public List<v_L_LuckyNumConfig> getAllLuckyNumConfig(string sort, string dir)
        {
            var query = from p in context.v_L_LuckyNumConfig.OrderBy(buildOrder(sort, dir))
                        select p;
            return query.ToList();
        }

        /// <summary>
        /// Runs two queries, Count then ToList. When no row matches, it throws a general Exception
        /// naming the ID instead of returning an empty list.
        /// </summary>
        public List<v_L_LuckyNumConfig> getLuckyNumConfig(int configID)
        {
            var results = from p in context.v_L_LuckyNumConfig
                          where p.ConfigID == configID
                          select p;
            if (results.Count() > 0)
            {
                return results.ToList();
            }
            else
            {
                throw new Exception("找不到此幸运号配置：" + configID);
            }
        }

        /// <summary>
        /// No ordering is applied, so if several rows share the ID, which one First returns is not
        /// fixed.
        /// </summary>
        public v_L_LuckyNumConfig getALuckyNumConfig(int configID)
        {
            var results = from p in context.v_L_LuckyNumConfig
                          where p.ConfigID == configID
                          select p;
            if (results.Count() > 0)
            {
                return results.First();
            }
            else
            {
                throw new Exception("找不到此幸运号配置：" + configID);
            }
        }

        /// <summary>
        /// addObj is attached to the shared context. Returns true when SaveChanges reports at least
        /// one affected entry.
        /// </summary>
        public bool addLuckyNumConfig(L_LuckyNumConfig addObj)
        {
            context.AddToL_LuckyNumConfig(addObj);

            int result = context.SaveChanges();
            return result > 0;
        }

        /// <summary>
        /// Only these seven fields are copied onto the tracked row; other columns, such as IsDel,
        /// keep their stored values.
        /// </summary>
        public bool updateLuckyNumConfig(int configID, L_LuckyNumConfig updateObj)
        {
            var results = from p in context.L_LuckyNumConfig
                          where p.ConfigID == configID
                          select p;
            if (results.Count() > 0)
            {
                L_LuckyNumConfig config = results.First();
                config.ActionID = updateObj.ActionID;
                config.BNumber = updateObj.BNumber;
                config.Direction = updateObj.Direction;
                config.ENumber = updateObj.ENumber;
                config.Mode = updateObj.Mode;
                config.StepSize = updateObj.StepSize;
                config.SubjectID = updateObj.SubjectID;

                int result = context.SaveChanges();
                return result > 0;
            }
            else
            {
                throw new Exception("找不到此幸运号配置：" + configID);
            }
        }

        /// <summary>
        /// With isLogic, the row is kept and marked IsDel = 1; otherwise it is removed from the
        /// table.
        /// </summary>
        public bool deleteLuckyNumConfig(int configID, bool isLogic)
        {
            var results = from p in context.L_LuckyNumConfig
                          where p.ConfigID == configID
                          select p;
            if (results.Count() > 0)
            {
                L_LuckyNumConfig config = results.First();
                if (isLogic)
                {
                    config.IsDel = 1;
                }
                else
                {
                    context.DeleteObject(config);
                }

                int result = context.SaveChanges();
                return result > 0;
            }
            else
            {
                throw new Exception("找不到此幸运号配置：" + configID);
            }
        }

        /// <summary>
        /// Filters by ConfigID before ordering, so both the count and the page cover only that
        /// configuration's numbers.
        /// </summary>
        public List<v_L_LuckyNum> getPaggingLuckyNum(int congfigID, PagingParams pgp, out int totalCount)
        {
            var results = from p in context.v_L_LuckyNum
                          where p.ConfigID == congfigID
                          select p;
            var query = results.OrderBy(buildOrder(pgp.Sort, pgp.Dir));
            totalCount = query.Count();
            return query.Skip(pgp.Start).Take(pgp.Limit).ToList();
        }

        /// <summary>
        /// Unpaged counterpart of getPaggingLuckyNum, returning every number for the configuration
        /// in the requested order.
        /// </summary>
        public List<v_L_LuckyNum> getAllLuckyNum(int congfigID, string sort, string dir)
        {
            var results = from p in context.v_L_LuckyNum
                          where p.ConfigID == congfigID
                          select p;
            var query = results.OrderBy(buildOrder(sort, dir));
            return query.ToList();
        }
    }
}
