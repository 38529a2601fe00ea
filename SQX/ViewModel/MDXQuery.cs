using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using SQX.DataModel;
using Microsoft.AnalysisServices.AdomdClient;

namespace SQX.ViewModel
{
    public class MDXQuery:Query
    {
        private AdomdConnection connection;
        private AdomdCommand command;

        public MDXQuery(String Header, String Text, AdomdConnection Connection)
            :base(Header, Text)
        {
            this.connection = Connection;
        }


        public override Service.SourceType QueryType
        {
            get { return Service.SourceType.SourceOLAP; }
        }

        public override string SaveFileExtension
        {
            get { return "*.mdx"; }
        }

        /// <summary>
        /// The task is created cold and started only after the continuation is attached, so the
        /// continuation cannot miss completion.
        /// </summary>
        public override Task<DataTable> RunQueryAsync()
        {
            Task<DataTable> retask = new Task<DataTable>(this.RunQuery);
            // The continuation disposes the task once it finishes, so callers should read Result
            // right after completion.
            retask.ContinueWith(TaskKiller);
            retask.Start();
            return retask;
        }

        private void TaskKiller(Task t)
        {
            t.Dispose();
        }

        public override void StopQuery()
        {
            if (command != null)
                command.Cancel();
        }

        /// <summary>
        /// Row headers become leading columns, laid out from every row position: one per non-All
        /// level that its members and their ancestors stand on, named by the level's caption. Then
        /// comes one column per column position, named by its members' captions. Each row tuple
        /// gives one row, filled from the cell set. A query with columns only gives one row and no
        /// header columns.
        /// </summary>
        private DataTable RunQuery()
        {
            DataTable result = new DataTable();
            command = new Microsoft.AnalysisServices.AdomdClient.AdomdCommand(this.Text, this.connection);
            Microsoft.AnalysisServices.AdomdClient.CellSet cell = command.ExecuteCellSet();

            Microsoft.AnalysisServices.AdomdClient.Member mem;
            DataRow row;
            Microsoft.AnalysisServices.AdomdClient.Member rowMem;
            int i;
            int j;

            //para as linhas
            if (cell.Axes.Count == 1)
                result.Rows.Add(result.NewRow());
            else if (cell.Axes[1].Positions.Count > 0)
            {
                foreach (Microsoft.AnalysisServices.AdomdClient.Position p in cell.Axes[1].Positions)
                foreach (Microsoft.AnalysisServices.AdomdClient.Member m in p.Members)
                {
                    // Walking up through Parent adds one column per ancestor level, so a member
                    // two levels below the root adds two columns.
                    for (mem = m; mem.Parent != null; mem = mem.Parent)
                    {
                        // The "(All)" level is skipped, so it gets no column; a level met before has
                        // its column already.
                        if(mem.ParentLevel.Caption!="(All)" && !result.Columns.Contains(mem.ParentLevel.Caption))
                        result.Columns.Add(mem.ParentLevel.Caption);
                    }
                }

                foreach (Microsoft.AnalysisServices.AdomdClient.Tuple tu in cell.Axes[1].Set.Tuples)
                {
                    // One row per tuple, its members' captions side by side.
                    row = result.NewRow();
                    foreach (Microsoft.AnalysisServices.AdomdClient.Member m in tu.Members)
                    {
                        for (rowMem = m; rowMem.Parent != null; rowMem = rowMem.Parent)
                        {
                            // Each caption goes to the column of its member's level, so members
                            // of any depth line up.
                            if(rowMem.ParentLevel.Caption!="(All)")
                            row[rowMem.ParentLevel.Caption] = rowMem.Caption;
                        }
                    }
                    result.Rows.Add(row);
                }
            }

            //para as colunas
            if (cell.Axes[0].Positions.Count > 0)
            {
                j = result.Columns.Count;
                foreach (Microsoft.AnalysisServices.AdomdClient.Position p in cell.Axes[0].Positions)
                {
                    result.Columns.Add(string.Join(" ", p.Members.Cast<Microsoft.AnalysisServices.AdomdClient.Member>().Select(m => m.Caption)));
                }

                for (i = 0; i < result.Rows.Count; i++)
                {
                    row = result.Rows[i];
                    // The cells of row i follow the header columns, one per column position; the
                    // cell ordinal counts along the columns first.
                    for (int c = 0; c < cell.Axes[0].Positions.Count; c++)
                    {
                        row[j + c] = cell.Cells[c + i * cell.Axes[0].Positions.Count].FormattedValue;
                    }
                }
            }

            return result;
        }




    }
}
