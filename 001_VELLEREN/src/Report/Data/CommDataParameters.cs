/*
 * Collects parameter objects in the order they are added, building each one from a name, a DbType
 * and an optional size. Add returns the new parameter so the caller can set further properties on
 * it. ToArray hands the list out in the same order.
 */
using System.Collections.Generic;
using System.Data;
using IDbDataParameter = VELLEREN.WebAPI.dbAPI.IDbDataParameter;

namespace VELLEREN.Report.Data
{
    public class CommDataParameters
    {
        private List<IDbDataParameter> ps = null;

        public CommDataParameters()
        {
            this.ps = new List<IDbDataParameter>();
        }

        public IDbDataParameter Add(string parameterName, DbType dbType)
        {
            IDbDataParameter p = new IDbDataParameter();
            p.ParameterName = parameterName;
            p.DbType = dbType;
            this.ps.Add(p);
            return p;
        }

        public IDbDataParameter Add(string parameterName, DbType dbType, int size)
        {
            IDbDataParameter p = new IDbDataParameter();
            p.ParameterName = parameterName;
            p.DbType = dbType;
            p.Size = size;
            this.ps.Add(p);
            return p;
        }

        /// <summary>
        /// List.ToArray copies the list, so Adds made later do not show up in an array already
        /// taken.
        /// </summary>
        public IDbDataParameter[] ToArray()
        {
            return ps.ToArray();
        }
    }
    
}
