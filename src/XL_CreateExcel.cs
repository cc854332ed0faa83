/*
 * Writes a new Excel workbook to a given path using the EPPlus package, either as a copy of a
 * template workbook or as a blank workbook. Nothing happens until Go is true and a non-blank file
 * path is given. The package is saved with SaveAs, so the template file is only read. Any
 * exception from opening or saving is reported as an error and gives Success false.
 */
using System;
using System.IO;
using Grasshopper.Kernel;
using OfficeOpenXml;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;

namespace BlocknRoll
{
    public class XL_CreateExcel : GH_Component
    {
        public XL_CreateExcel()
            : base("Create Excel", "XL_Create", "Creates an Excel file from a template and saves it","BlocknRoll", "Excel"){ }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Go defaults to false, so a newly placed component does nothing until it is switched
            // on.
            pManager.AddBooleanParameter("Go", "G", "Trigger the process", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Full Path", "FP", "Full path of the new Excel file", GH_ParamAccess.item);
            pManager.AddTextParameter("Template", "T", "Full path of the Excel template", GH_ParamAccess.item);
            pManager[2].Optional = true; // Template is optional
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Success", "S", "Returns true if the file was created successfully", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool trigger = false;
            string filePath = string.Empty;
            string templatePath = string.Empty;

            // Get inputs
            if (!DA.GetData(0, ref trigger) || !trigger)
            {
                DA.SetData(0, false);
                return;
            }

            if (!DA.GetData(1, ref filePath) || string.IsNullOrWhiteSpace(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid file path.");
                DA.SetData(0, false);
                return;
            }

            // An unconnected template leaves templatePath empty, and the blank-workbook branch is
            // chosen. The same blank test is used again inside the using block.
            DA.GetData(2, ref templatePath); // Template is optional

            try
            {
                // Create new Excel package from template or blank workbook
                FileInfo fileInfo = new FileInfo(filePath);

                using (ExcelPackage package = string.IsNullOrWhiteSpace(templatePath)
                    ? new ExcelPackage()
                    : new ExcelPackage(new FileInfo(templatePath)))
                {
                    // If no template, add a default worksheet
                    if (string.IsNullOrWhiteSpace(templatePath))
                    {
                        package.Workbook.Worksheets.Add("Sheet1");
                    }

                    // Save the new file
                    package.SaveAs(fileInfo);
                }

                // Success is set only after SaveAs returns. Any failure in the try block skips
                // this line and reaches the catch instead.
                DA.SetData(0, true); // Success
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error: {e.Message}");
                DA.SetData(0, false);
            }
        }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("42E4E9CA-97E5-40E2-87D9-B4FE527BB747");
    }
}
