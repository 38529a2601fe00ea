/*
 * An empty internal class with only a parameterless constructor.
 */
namespace SQX.DataModel
{
    class SQLQueryExecutor
    {

        public SQLQueryExecutor()
        {
        }
    }
}
