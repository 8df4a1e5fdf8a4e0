using System.Collections.Generic;
using System.Reflection;
using ClosedXML.Excel;
using Microsoft.Win32;

namespace PMisuseAn
{
    /// <summary>
    /// Writes dataToPrint to a workbook the user picks: a header row of T's public property names,
    /// then one row per item. Cancelling the dialog writes nothing.
    /// </summary>
    public class ExportToExcel<T, U> where U : IEnumerable<T>
    {
        public U dataToPrint;

        public void GenerateReport()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Excel workbook (*.xlsx)|*.xlsx";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            PropertyInfo[] properties = typeof(T).GetProperties();
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Report");
                for (int c = 0; c < properties.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = properties[c].Name;
                }
                int row = 2;
                foreach (T item in dataToPrint)
                {
                    for (int c = 0; c < properties.Length; c++)
                    {
                        sheet.Cell(row, c + 1).Value = XLCellValue.FromObject(properties[c].GetValue(item));
                    }
                    row++;
                }
                workbook.SaveAs(dialog.FileName);
            }
        }
    }
}
