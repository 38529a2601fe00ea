/*
 * Defines the object-tree nodes that CubeViewModel fills from an Analysis Services cube. A server
 * holds cubes, a cube holds dimensions, a dimension holds hierarchies and a hierarchy holds
 * attributes. Each node keeps its caption as ObjectName and its MDX text as ObjectCode. Each
 * constructor creates its child list empty, and the caller fills it through the list getter.
 */
using System.Collections.Generic;
using Microsoft.AnalysisServices.AdomdClient;

namespace SQX.ViewModel
{
    /// <summary>
    /// Base for the object tree's nodes. ObjectName is the caption and is fixed at construction;
    /// ObjectCode holds the text used in queries, the name until a node sets its own.
    /// </summary>
    public abstract class SqxObject
    {
        public SqxObject(string Name)
        {
            objectName = Name;
            code = Name;
        }

        private string objectName;
        public string ObjectName
        {
            get
            {
                return objectName;
            }
        }

        private string code;
        public string ObjectCode
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }
    }

    public class AdomdCube : SqxObject
    {
        /// <summary>
        /// Both the name and the code are the cube's name without brackets; CubeViewModel adds the
        /// brackets when it lists the cube.
        /// </summary>
        public AdomdCube(CubeDef cube) : base(cube.Name)
        {
            dimensions = new List<AdomdDimension>();
        }
        private List<AdomdDimension> dimensions;
        public List<AdomdDimension> Dimensions
        {
            get
            {
                return dimensions;
            }
        }
    }

    public class AdomdDimension : SqxObject
    {
        /// <summary>
        /// The caption becomes ObjectName, while the MDX unique name serves as both MDXName and
        /// ObjectCode.
        /// </summary>
        public AdomdDimension(string MDXName, string Caption) : base(Caption)
        {
            mdxname = MDXName;
            base.ObjectCode = MDXName;
            hierarchies = new List<AdomdHierarchy>();
        }

        private string mdxname;
        public string MDXName
        {
            get
            {
                return mdxname;
            }
        }
        private List<AdomdHierarchy> hierarchies;
        public List<AdomdHierarchy> Hierarchies
        {
            get
            {
                return hierarchies;
            }
        }
    }

    public class AdomdServer : SqxObject
    {
        /// <summary>
        /// The server name serves as both the caption and the code.
        /// </summary>
        public AdomdServer(string serverName) : base(serverName)
        {
            cubes = new List<AdomdCube>();
        }

        private List<AdomdCube> cubes;
        public List<AdomdCube> Cubes
        {
            get
            {
                return cubes;
            }
        }
    }

    public class AdomdHierarchy : SqxObject
    {
        /// <summary>
        /// Name is the caption, and path is the MDX text stored as both MDXPath and ObjectCode. For
        /// measure folders, both values are the folder name.
        /// </summary>
        public AdomdHierarchy(string Name, string path) : base(Name)
        {
            mdxPath = path;
            base.ObjectCode = path;
            attributes = new List<AdomdHierarchyAttribute>();
        }

        private List<AdomdHierarchyAttribute> attributes;
        public List<AdomdHierarchyAttribute> Attributes
        {
            get
            {
                return attributes;
            }
        }
        private string mdxPath;
        public string MDXPath
        {
            get
            {
                return mdxPath;
            }
        }
    }

    public class AdomdHierarchyAttribute : SqxObject
    {
        /// <summary>
        /// Uses the same split as AdomdHierarchy: the caption goes to ObjectName and the MDX path
        /// to both MDXPath and ObjectCode.
        /// </summary>
        public AdomdHierarchyAttribute(string Name, string path) : base(Name)
        {
            mdxPath = path;
            base.ObjectCode = path;
        }
        private string mdxPath;
        public string MDXPath
        {
            get
            {
                return mdxPath;
            }
        }
    }
}
