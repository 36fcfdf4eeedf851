using System;
using System.Threading;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// Makes new ids for projects, nodes, tables, rows, columns and cells: increasing numbers
    /// seeded from the clock, unique on this machine.
    /// </summary>
    internal static class IdGenerator
    {
        private static long _last = DateTime.UtcNow.Ticks / 100;

        public static Id64 Next()
        {
            return new Id64(Interlocked.Increment(ref _last));
        }
    }
}
