/*
 * Reads every sheet of an Excel workbook into a DataSet, one DataTable per sheet, each named after
 * its sheet. The first row of a sheet supplies the column names, and every later row becomes a
 * data row with one value per field.
 */
using System;
using System.Data;
using System.IO;
using ExcelDataReader;

/// <summary>
/// 从 Excel 文件（.xls/.xlsx）读取数据，首行为列名
/// </summary>
public class DataSetFromFile
{
    public DataSet ReadExcel(string path)
    {
        DataSet ds = new DataSet();
        using (FileStream fs = File.OpenRead(path))
        using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(fs))
        {
            // A do-while is used because the reader starts on the first sheet; NextResult then
            // moves to each following sheet.
            do
            {
                DataTable dt = new DataTable(reader.Name);
                bool head = true;
                while (reader.Read())
                {
                    if (head)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            string s = Convert.ToString(reader.GetValue(i));
                            // A blank or repeated header falls back to F plus the 1-based column
                            // index. For example, headers "A", "" and "A" give the columns A, F2
                            // and F3.
                            dt.Columns.Add(s != "" && !dt.Columns.Contains(s) ? s : "F" + (i + 1));
                        }
                        head = false;
                        continue;
                    }
                    object[] row = new object[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[i] = reader.GetValue(i);
                    dt.Rows.Add(row);
                }
                // A sheet with no rows still adds a table, which has no columns.
                ds.Tables.Add(dt);
            } while (reader.NextResult());
        }
        return ds;
    }
}
