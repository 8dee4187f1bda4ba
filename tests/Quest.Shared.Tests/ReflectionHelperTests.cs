/*
 * Checks the reflection extension methods of Quest.Shared.Reflection: finding attributes, reading
 * non-public members by name, and writing type names in C# generic syntax.
 */
using System;
using System.Collections.Generic;
using Quest.Shared.Reflection;
using Xunit;

namespace Quest.Shared.Tests
{
    public class ReflectionHelperTests
    {
        /// <summary>
        /// Inherited = true lets Derived carry the Mark placed on Marked, which the lookups below
        /// rely on.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true)]
        private sealed class MarkAttribute : Attribute
        {
            public string Note { get; set; }
        }

        [Mark(Note = "base")]
        private class Marked
        {
        }

        private sealed class Derived : Marked
        {
            internal readonly int m_count = 3;

            private string Title
            {
                get { return "hidden"; }
            }
        }

        [Fact]
        public void AttributesAndMembersAreFoundByReflection()
        {
            Assert.Equal("base", typeof(Derived).GetAttribute<MarkAttribute>().Note);
            Assert.True(typeof(Derived).HasAttribute<MarkAttribute>());
            // A type without the attribute yields null and false rather than an exception.
            Assert.Null(typeof(ReflectionHelperTests).GetAttribute<MarkAttribute>());
            Assert.False(typeof(ReflectionHelperTests).HasAttribute<MarkAttribute>());

            var derived = new Derived();
            // Lookups ignore case and reach the private Title and the internal m_count; an unknown
            // name gives null.
            Assert.Equal("hidden", derived.GetProperty("title"));
            Assert.Equal(3, derived.GetField("M_COUNT"));
            Assert.Null(derived.GetProperty("missing"));
            Assert.Null(derived.GetField("missing"));
        }

        [Fact]
        public void TypeNamesAreWrittenAsCode()
        {
            var type = typeof(Dictionary<int, List<string>>);
            // Generic arguments are written in angle brackets, recursively; the full form keeps
            // namespaces, the short form drops them, and a null type throws ArgumentNullException.
            Assert.Equal("System.Collections.Generic.Dictionary<System.Int32, System.Collections.Generic.List<System.String>>", type.GetTypeFullCodeName());
            Assert.Equal("Dictionary<Int32, List<String>>", type.GetTypeCodeName());
            Assert.Equal("System.String", typeof(string).GetTypeFullCodeName());
            Assert.Equal("String", typeof(string).GetTypeCodeName());
            Assert.Throws<ArgumentNullException>(() => ((Type)null).GetTypeFullCodeName());
            Assert.Throws<ArgumentNullException>(() => ((Type)null).GetTypeCodeName());
        }
    }
}
