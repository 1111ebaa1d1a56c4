/*
 * Immutable holder for one call-stack location: class, method, file and line are fixed by the
 * constructor and exposed only through getter-only properties.
 */
namespace CaltaNia.Helpers
{
    public class StackFrame
    {
        public StackFrame(string className, string methodName, string fileName, int lineNumber)
        {
            ClassName = className;
            MethodName = methodName;
            FileName = fileName;
            LineNumber = lineNumber;
        }

        public string ClassName { get; }
        public string MethodName { get; }
        public string FileName { get; }
        public int LineNumber { get; }
    }
}
