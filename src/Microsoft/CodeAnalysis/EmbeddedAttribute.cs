/*
 * Declares an internal sealed attribute with no members, used purely as a marker.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : Attribute
    {
    }
}
