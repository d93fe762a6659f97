using MicroMvvm;
using System;
using System.Linq;

// Holds the path and name of a stored schedule file
public sealed class ReportFile : ObservableObject
{
    private string _filePath;

    private string _fileName;

    public ReportFile()
    {
    }

    public string FilePath
    {
        get { return this._filePath; }
        set
        {
            this._filePath = value;
        }
    }

    public string FileName
    {
        get { return this._fileName; }
        set
        {
            this._fileName = value;
        }
    }

    /// <summary>
    /// A name like "2024-05-01_10-30" shows as "2024/05/01 10:30"; any parts after the second
    /// underscore are dropped, and a name without an underscore is shown as it is.
    /// </summary>
    public string DisplayName
    {
        get
        {
            //the file name holds a date part and a time part, separated by an underscore
            string[] fileNameParts = FileName.Split('_');

            if (fileNameParts.Count() >= 2)
            {
                return fileNameParts[0].Replace('-', '/') + " " + fileNameParts[1].Replace('-', ':');
            }


            return FileName;
        }
    }
}
