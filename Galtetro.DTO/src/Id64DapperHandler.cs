using System;
using System.Data;
using Dapper;

namespace Galtetro.DTO
{
    /// <summary>
    /// Maps an Id64 to an INTEGER column and back.
    /// </summary>
    public class Id64DapperHandler : SqlMapper.TypeHandler<Id64>
    {
        public override void SetValue(IDbDataParameter parameter, Id64 value)
        {
            parameter.DbType = DbType.Int64;
            parameter.Value = value.Value;
        }

        public override Id64 Parse(object value)
        {
            return new Id64(Convert.ToInt64(value));
        }
    }
}
