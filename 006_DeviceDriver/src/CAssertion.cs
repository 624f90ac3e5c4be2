/*
 * Provides static Fail and Assert entry points, and the private constructor stops instances from
 * being created.
 */
namespace DeviceDriver
{
    public class CAssertion
    {
        public static void Fail(string strMsg)
        {}

        public static void Assert(bool bCondition)
        {}

        public static void Assert(bool bCondition, string strMsg)
        {}

        private CAssertion()
        {}
    }
}
