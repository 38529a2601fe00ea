/*
 * Contract for running query text against a connection object, either returning the rows as a
 * DataTable or splitting the text.
 */
using System;
using System.Data;

namespace SQX.DataModel
{
    public interface IQueryExecutor
    {
        DataTable QueryResult(String QueryText, IConnectionObject Connection);
        void SplitQuery(String QueryText, IConnectionObject Connection);
       
    }
}
