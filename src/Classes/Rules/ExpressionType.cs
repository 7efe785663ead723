/*
 * Names two expression kinds: a file mask or a regular expression.
 */
namespace Tidiness.Classes.Rules {
    public enum ExpressionType {
        FileMask,
        RegExp
    }
}
