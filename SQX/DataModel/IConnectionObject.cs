/*
 * Contract for objects that open a connection to a named server and catalog.
 */
using System;

namespace SQX.DataModel
    {
public interface IConnectionObject
        {
            void OpenConnection(String ServerName, String Catalog);
        }
}
