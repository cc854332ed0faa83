/*
 * Opens an existing Excel workbook with EPPlus and turns every cell whose text parses as a number
 * into a real numeric value with the "General" format. Go, the file path and the sheet name must
 * all be present before the file is opened. Cells are scanned row by row across the sheet's used
 * range, and the changes are saved back to the same file. A missing sheet or any exception gives
 * Done false. When the sheet is missing, the file is left unsaved.
 */
using System;
using System.IO;
using Grasshopper.Kernel;
using OfficeOpenXml;
using Rhino.Geometry;
using System.Drawing;

namespace BlocknRoll
{
    public class XL_NumFormat : GH_Component
    {
        public XL_NumFormat()
            : base("Auto Format Numeric Cells", "AutoFormatNum", "Automatically formats numeric cells as 'General' in an Excel file", "BlocknRoll", "Excel") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Go defaults to false, so the file is not touched until the trigger is set.
            pManager.AddBooleanParameter("GO", "GO", "Trigger formatting operation", GH_ParamAccess.item, false);
            pManager.AddTextParameter("File Path", "FP", "Full path to the Excel file", GH_ParamAccess.item);
            pManager.AddTextParameter("Sheet Name", "shName", "Name of the sheet to format", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Done", "D", "Returns true if formatting was successful", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool trigger = false;
            string filePath = null;
            string sheetName = null;

            if (!DA.GetData(0, ref trigger) || !trigger)
            {
                DA.SetData(0, false);
                return;
            }

            if (!DA.GetData(1, ref filePath) || string.IsNullOrEmpty(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid file path.");
                DA.SetData(0, false);
                return;
            }

            if (!DA.GetData(2, ref sheetName) || string.IsNullOrEmpty(sheetName))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid sheet name.");
                DA.SetData(0, false);
                return;
            }

            try
            {
                using (ExcelPackage package = new ExcelPackage(new FileInfo(filePath)))
                {
                    // Looks up the worksheet by name. A name that matches no sheet gives null
                    // rather than an exception and is handled below.
                    ExcelWorksheet sheet = package.Workbook.Worksheets[sheetName];
                    if (sheet == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sheet not found.");
                        DA.SetData(0, false);
                        // This return happens inside the using block, so the package is closed
                        // without calling Save and the file is unchanged.
                        return;
                    }

                    // The loops run from A1 to the used range's last cell, so data that starts
                    // below row 1 or right of column A is still reached. Dimension is null on an
                    // empty sheet. Both counts are then 0, no cell is touched, and the file is
                    // still saved with Done true.
                    int rowCount = sheet.Dimension?.End.Row ?? 0;
                    int colCount = sheet.Dimension?.End.Column ?? 0;

                    for (int row = 1; row <= rowCount; row++)
                    {
                        for (int col = 1; col <= colCount; col++)
                        {
                            ExcelRange cell = sheet.Cells[row, col];
                            // The value's string form is trimmed and parsed with the current
                            // culture's number rules. A text cell " 12 " becomes 12, and cells
                            // that already hold numbers are written back unchanged. Booleans and
                            // dates do not parse as doubles here, so they are skipped.
                            if (cell.Value != null && double.TryParse(cell.Value.ToString().Trim(), out double numValue))
                            {
                                cell.Style.Numberformat.Format = "General";
                                // Storing the parsed double, not the original text, is what turns
                                // a text cell into a numeric one. The format change alone would
                                // not do this.
                                cell.Value = numValue; // Ensure it remains a number
                            }
                        }
                    }

                    package.Save();
                    // Done is true only after Save has written the whole package back to filePath.
                    DA.SetData(0, true);
                }
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error: {e.Message}");
                DA.SetData(0, false);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("83B27275-4F44-47E4-AA1E-98AA6129D33F");
    }
}
