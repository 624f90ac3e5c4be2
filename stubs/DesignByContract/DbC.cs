// Stand-in for the outside DesignByContract assembly (namespace CoDIA.Infrastructure.DesignByContract):
// a failed contract check throws DbCException.
using System;

namespace CoDIA.Infrastructure.DesignByContract
{
    /// <summary>Thrown when a contract check fails.</summary>
    public class DbCException : Exception
    {
        public DbCException(string message) : base(message) { }
    }

    public static class DbC
    {
        public static void Fail(object source, string message)
        {
            throw new DbCException(Describe(source) + message);
        }

        public static void Assert(object source, bool condition, string message)
        {
            if (!condition) throw new DbCException(Describe(source) + "Assertion failed: " + message);
        }

        public static void Require(object source, bool condition, string message)
        {
            if (!condition) throw new DbCException(Describe(source) + "Precondition failed: " + message);
        }

        public static void RequireParameterNotNull(object source, object parameter)
        {
            if (parameter == null) throw new DbCException(Describe(source) + "Precondition failed: parameter is null");
        }

        private static string Describe(object source)
        {
            Type t = source as Type ?? (source == null ? null : source.GetType());
            return t == null ? "" : t.Name + ": ";
        }
    }
}
