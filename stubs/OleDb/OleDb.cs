// Stand-in for Microsoft's ACE OLE DB provider, which Mono lacks (its System.Data.OleDb is not implemented).
// Compiled into the site off Windows only; runs the statements Export.cs sends on the .xls named by
// "Data Source=", through NPOI (HSSF): "create table [name] ([col] type, ...)" makes a sheet with a header row,
// "insert into [name$] values ('...', ...)" appends a row (int and money columns as numbers). Close saves the file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly string file;
        internal HSSFWorkbook Book;
        internal readonly Dictionary<string, List<bool>> Numeric = new Dictionary<string, List<bool>>();

        public OleDbConnection(string connectionString)
        {
            // Only the Data Source key is read here; the provider and all other keys are ignored,
            // while the real class requires a Provider keyword.
            file = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public void Open()
        {
            using (FileStream fs = File.OpenRead(file))
                Book = new HSSFWorkbook(fs);
        }

        public void Close()
        {
            if (Book == null) return;
            using (FileStream fs = File.Create(file))
                Book.Write(fs);
            Book = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }

        /// <summary>
        /// Without Open, Book is null and this fails with NullReferenceException, where the real
        /// command throws InvalidOperationException for a connection that is not open; any other
        /// statement text is refused too, unlike the real provider.
        /// </summary>
        public int ExecuteNonQuery()
        {
            Match m = Regex.Match(CommandText, @"^\s*create table \[([^\]]+)\] \((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                ISheet sheet = Connection.Book.CreateSheet(m.Groups[1].Value);
                IRow header = sheet.CreateRow(0);
                List<bool> numeric = new List<bool>();
                foreach (Match c in Regex.Matches(m.Groups[2].Value, @"\[([^\]]+)\] (\w+)"))
                {
                    header.CreateCell(numeric.Count).SetCellValue(c.Groups[1].Value);
                    string type = c.Groups[2].Value.ToLower();
                    numeric.Add(type == "int" || type == "money");
                }
                Connection.Numeric[sheet.SheetName] = numeric;
                return 0;
            }
            m = Regex.Match(CommandText, @"^\s*insert into \[([^\]]+)\$\] values \((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                throw new InvalidOperationException("Statement not supported: " + CommandText);
            ISheet s = Connection.Book.GetSheet(m.Groups[1].Value);
            if (s == null)
                throw new InvalidOperationException("No sheet " + m.Groups[1].Value);
            List<bool> nums;
            Connection.Numeric.TryGetValue(s.SheetName, out nums);
            IRow row = s.CreateRow(s.LastRowNum + 1);
            int i = 0;
            foreach (Match v in Regex.Matches(m.Groups[2].Value, @"'((?:[^']|'')*)'"))
            {
                string text = v.Groups[1].Value.Replace("''", "'");
                double d;
                if (nums != null && i < nums.Count && nums[i] && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                    row.CreateCell(i).SetCellValue(d);
                else
                    row.CreateCell(i).SetCellValue(text);
                i++;
            }
            return 1;
        }
    }
}
