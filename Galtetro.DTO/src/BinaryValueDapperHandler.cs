using System;
using System.Data;
using Dapper;

namespace Galtetro.DTO
{
    /// <summary>
    /// Maps a BinaryValue to a BLOB column and back; a null value is stored as NULL.
    /// </summary>
    public class BinaryValueDapperHandler : SqlMapper.TypeHandler<BinaryValue>
    {
        public override void SetValue(IDbDataParameter parameter, BinaryValue value)
        {
            parameter.DbType = DbType.Binary;
            parameter.Value = value == null ? (object)DBNull.Value : value.Data;
        }

        public override BinaryValue Parse(object value)
        {
            return value == null || value is DBNull ? null : new BinaryValue((byte[])value);
        }
    }
}
