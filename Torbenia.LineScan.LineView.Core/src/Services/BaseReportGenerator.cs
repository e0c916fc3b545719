/*
 * Buffers report lines in memory until a report file is opened, then writes an optional first line
 * and the buffered text to that file and sends later lines straight to it. StartReportFile opens a
 * file only when the subclass supplies a path that differs from the current one, closing any
 * earlier writer first. StopReportFile closes the writer and resets the buffer and path so that
 * lines buffer again.
 */
using System.IO;
using System.Text;
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core.Services
{
    public abstract class BaseReportGenerator : IReportGenerator
    {
        protected StreamWriter _writer;
        protected string _firstLine;
        protected string _file_path;

        protected StringBuilder _reportText = new StringBuilder();

        public BaseReportGenerator(string firstLine)
        {
            _firstLine = firstLine;
        }
        public abstract void GatherReport(IStep step);

        public virtual void StartReportFile()
        {
            string filePath = GetReportPath();

            // A null path starts no file, and the same path keeps the current writer open.
            if(filePath != null && _file_path != filePath)
            {
                _file_path = filePath;
                if(_writer != null)
                {
                    StopReportFile();
                }

                _writer = new StreamWriter(filePath);
                // StopReportFile above clears _file_path, so the path is set again once the new
                // writer exists.
                _file_path = filePath;

                if(_firstLine != null)
                {
                    _writer.WriteLine(_firstLine);
                }

                _writer.Write(_reportText);

                // While the writer is open, AddLine writes to it and never touches the buffer.
                _reportText = null;
            }
        }

        public virtual void StopReportFile()
        {
            if(_writer != null)
            {
                _writer.Close();
                _writer = null;
                // A fresh buffer collects lines added before the next StartReportFile.
                _reportText = new StringBuilder();
                _file_path = null;
            }
        }

        /// <summary>
        /// Writes to the open file, or buffers the line until a file is started.
        /// </summary>
        protected void AddLine(string line)
        {
            if (_writer != null)
            {
                _writer.WriteLine(line);
            }
            else
            {
                _reportText.AppendLine(line);
            }
        }

        protected abstract string GetReportPath();
    }
}
