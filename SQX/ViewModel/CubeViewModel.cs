/*
 * Builds the query model for one Analysis Services cube. The constructors create a connection to
 * the chosen database and set up the MDX syntax markup, and InitializeModelAsync then runs
 * InitializeModel on a background task. InitializeModel opens the connection and reads the named
 * cube's dimensions, hierarchies, levels and measures into an AdomdServer/AdomdCube tree. It then
 * flattens that tree into QueryHelpList, adds the markup's language objects and opens a first MDX
 * query. Failures are caught and kept in ExceptionMessage instead of faulting the task, so callers
 * should check that message after the task ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AnalysisServices.AdomdClient;
using SQX.DataModel;

namespace SQX.ViewModel
{
    public class CubeViewModel : QueryViewModelBasic
    {
        /// <summary>
        /// Takes two placeholders, server then database. For example, "srv1" and "Sales" give "Data
        /// Source=srv1;Initial Catalog=Sales;...".
        /// </summary>
        private string connectionString = "Data Source={0};Initial Catalog={1};Integrated Security=SSPI;Persist Security Info=True;";
        private string server;
        private string cubename;
        private AdomdConnection con;
        /// <summary>
        /// InitializeModel adds one server node to this list each time it runs.
        /// </summary>
        private List<AdomdServer> servers = new List<AdomdServer>();
        /// <summary>
        /// Empty unless InitializeModel failed, in which case it holds the exception's message.
        /// </summary>
        private string exmessage = "";
        /// <summary>
        /// Text of the first query; it stays empty when the three-argument constructor is used.
        /// </summary>
        private string baseQuery = "";

        #region Properties

        public List<AdomdServer> Servers
        {
            get
            {
                return servers;
            }
        }

        public string ExceptionMessage
        {
            get
            {
                return exmessage;
            }
        }

        #endregion

        //Constructors
        public CubeViewModel(string serverName, string databaseName, string cubeName)
        {
            // The connection is created here and handed to the markup; InitializeModel is the
            // method that calls Open on it.
            server = serverName;
            con = new AdomdConnection(String.Format(connectionString, serverName, databaseName));
            cubename = cubeName;
            Markup = new SyntaxMarkup(Service.SourceType.SourceOLAP);
            Markup.SetMDXFuncs(con);
            modelName = "MDX set, operator: " + Environment.UserDomainName + "\\" + Environment.UserName;
        }

        /// <summary>
        /// Same as the other constructor, except that the first query starts with queryText.
        /// </summary>
        public CubeViewModel (string serverName, string databaseName, string cubeName, string queryText)
        {
            server = serverName;
            con = new AdomdConnection(String.Format(connectionString, serverName, databaseName));
            cubename = cubeName;
            Markup = new SyntaxMarkup(Service.SourceType.SourceOLAP);
            Markup.SetMDXFuncs(con);
            baseQuery = queryText;
            modelName = "MDX set, operator: " + Environment.UserDomainName + "\\" + Environment.UserName;
        }

        public Task InitializeModelAsync()
        {
            // Creating a Task and calling Start runs InitializeModel on the default scheduler, off
            // the calling thread. Because InitializeModel catches its own exceptions, the returned
            // task completes normally even when loading fails.
            Task task = new Task(InitializeModel);
            task.Start();
            return task;
        }

        private void InitializeModel()
        {
            try
            {
                // Open must succeed before con.Cubes can be read. If it throws, nothing is added
                // and only ExceptionMessage is set.
                con.Open();
                AdomdServer s = new AdomdServer(server);
                servers.Add(s);
                foreach (CubeDef cd in con.Cubes)
                {
                    // Only a CubeType.Cube whose name has no '$' and equals cubename becomes a
                    // node, and every other cube is ignored. A name that matches nothing therefore
                    // leaves the server node with no cubes.
                    if (!cd.Name.Contains('$') & cd.Type == CubeType.Cube & cd.Name == cubename)
                    {
                        //This is cube we want to analyze
                        AdomdCube cube = new AdomdCube(cd);
                        foreach (Microsoft.AnalysisServices.AdomdClient.Dimension dim in cd.Dimensions)
                        {
                            // Dimensions whose unique name contains "Measures" are skipped here
                            // because the measures are rebuilt below, grouped by display folder.
                            if (!dim.UniqueName.Contains("Measures"))
                            {
                                AdomdDimension ad = new AdomdDimension(dim.UniqueName, dim.Caption);
                                foreach (Microsoft.AnalysisServices.AdomdClient.Hierarchy h in dim.Hierarchies)
                                {
                                    AdomdHierarchy ah = new AdomdHierarchy(h.Caption, h.UniqueName);
                                    foreach (Microsoft.AnalysisServices.AdomdClient.Level l in h.Levels)
                                    {
                                        // Each level becomes an attribute node holding its caption
                                        // and unique name.
                                        ah.Attributes.Add(new AdomdHierarchyAttribute(l.Caption, l.UniqueName));
                                    }
                                    ad.Hierarchies.Add(ah);
                                }
                                cube.Dimensions.Add(ad);
                            }
                        }

                        // A pseudo-dimension with the fixed MDX name "[Measures]" holds the
                        // measures. Each display folder becomes a hierarchy whose caption and path
                        // are both the folder name.
                        AdomdDimension measures = new AdomdDimension("[Measures]", "Вычисляемые выражения");
                        foreach (Measure m in cd.Measures)
                        {
                            AdomdHierarchy dfolder = new AdomdHierarchy(m.DisplayFolder, m.DisplayFolder);
                            AdomdHierarchyAttribute attr = new AdomdHierarchyAttribute(m.Caption, m.UniqueName);
                            // Looks for a folder hierarchy that was already created. For example,
                            // measures A and B in folder "Sales" give one "Sales" hierarchy: it is
                            // created with A and then found again for B. Measures with the same
                            // folder string, including an empty one, share a single hierarchy.
                            AdomdHierarchy h = measures.Hierarchies.Find(delegate (AdomdHierarchy o)
                            {
                                return o.ObjectName == dfolder.ObjectName;
                            });
                            if (h != null)
                            {
                                h.Attributes.Add(attr);
                            }
                            else
                            {
                                dfolder.Attributes.Add(attr);
                                measures.Hierarchies.Add(dfolder);
                            }
                        }
                        cube.Dimensions.Add(measures);
                        s.Cubes.Add(cube);
                    }
                }

                // Flattens the tree into QueryHelpList depth-first. Each cube is listed with its
                // name wrapped in brackets, followed by its dimensions, their hierarchies and the
                // hierarchies' attributes, each entry carrying its MDX text and caption.
                servers.ForEach(
                    delegate(AdomdServer srv)
                    {
                        srv.Cubes.ForEach(
                            delegate(AdomdCube cb)
                            {
                                DatabaseElement elem = new DatabaseElement("["+cb.ObjectName+"]", "Cube");
                                QueryHelpList.Add(elem);
                                cb.Dimensions.ForEach(
                                    delegate(AdomdDimension dim)
                                    {
                                        elem = new DatabaseElement(dim.MDXName, dim.ObjectName);
                                        QueryHelpList.Add(elem);
                                        dim.Hierarchies.ForEach(
                                            delegate(AdomdHierarchy h)
                                            {
                                                elem = new DatabaseElement(h.MDXPath, h.ObjectName);
                                                QueryHelpList.Add(elem);
                                                h.Attributes.ForEach(
                                                    delegate(AdomdHierarchyAttribute attr)
                                                    {
                                                        elem = new DatabaseElement(attr.MDXPath, attr.ObjectName);
                                                        QueryHelpList.Add(elem);
                                                    }
                                                    );
                                            }
                                            );
                                    }
                                    );
                            }
                        );
                    }
                );

                // The markup's language objects are listed after all of the cube's objects.
                Markup.LanguageObjects.ForEach(
                    delegate (LanguageObject obj)
                    {
                        QueryHelpList.Add(obj);
                    }
                );

                // The query header is "Query " plus a new GUID. Assigning the field directly,
                // rather than the ActiveQuery property, raises no ActiveQuery change.
                MDXQuery query = new MDXQuery("Query " + System.Guid.NewGuid().ToString(), baseQuery, con);
                activeQuery = query;
                QueryCollection.Add(query);

            }
            catch (Exception ex)
            {
                // Anything added before the failure stays in QueryHelpList and in servers, and no
                // query is created.
                exmessage = ex.Message;
                return;
            }
        }

        public override void Dispose()
        {
            // Closes the connection before the base class disposes.
            con.Close();
            base.Dispose();
        }
    }
}
