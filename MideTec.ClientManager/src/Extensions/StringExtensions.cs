/*
 * String helpers: a whitespace-only test, and conversion of a string into its escaped C# literal
 * form without the surrounding quotes.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;

namespace MideTec.ClientManager.Extensions
{
    public static class StringExtensions
    {
        public static bool IsWhiteSpace(this string value)
        {
            // Throws on a null receiver, because Trim is called on it.
            return value.Trim() == String.Empty;
        }

        public static string ToLiteral(this string value)
        {
            using (var writer = new StringWriter())
            {
                using (var provider = CodeDomProvider.CreateProvider("CSharp"))
                {
                    provider.GenerateCodeFromExpression(new CodePrimitiveExpression(value), writer, null);
                    // Strips the surrounding quotes and turns doubled backslashes back into single
                    // ones, so a tab becomes \t while C:\x stays C:\x.
                    return writer.ToString().TrimEnd('"').TrimStart('"').Replace(@"\\", @"\");
                }
            }
        }
    }
    
}
