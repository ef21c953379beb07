/*
 * Declares the data-access contract for lucky-number configurations and their numbers: sorted full
 * or paged listings with totals, lookup by ID, add, update, and soft or hard delete, plus the
 * paging parameters.
 */
using System.Collections.Generic;
using CEntities;

namespace IApplication.LuckyNumber
{
    public interface ILuckyNumDAL
    {
        List<v_L_LuckyNumConfig> getPaggingLuckyNumConfig(PagingParams pgp, out int totalCount);
        List<v_L_LuckyNumConfig> getAllLuckyNumConfig(string sort, string dir);
        List<v_L_LuckyNumConfig> getLuckyNumConfig(int configID);
        v_L_LuckyNumConfig getALuckyNumConfig(int configID);
        bool addLuckyNumConfig(L_LuckyNumConfig addObj);
        bool updateLuckyNumConfig(int configID, L_LuckyNumConfig updateObj);
        /// <summary>
        /// The tests show that true sets IsDel to 1 and keeps the row, while false removes the row.
        /// </summary>
        bool deleteLuckyNumConfig(int configID, bool isLogic);
        List<v_L_LuckyNum> getPaggingLuckyNum(int congfigID, PagingParams pgp, out int totalCount);
        List<v_L_LuckyNum> getAllLuckyNum(int congfigID, string sort, string dir);
    }

    public class PagingParams
    {
        /// <summary>
        /// Start is the number of rows to skip, not a page number: Start 1 and Limit 2 over 100,
        /// 200, 300, 400 return 200 and 300.
        /// </summary>
        public int Start { get; set; }
        public int Limit { get; set; }
        public string Sort { get; set; }
        public string Dir { get; set; }
    }
}
