/*
 * Checks RegistryHelper against the real current-user registry: values are written, read, listed
 * and deleted, and keys are created, listed, cleared and deleted by full paths that start with the
 * root name. Each test works under its own key below Software, which Dispose removes.
 */
using System;
using Microsoft.Win32;
using Quest.Shared.Registry;
using Xunit;

namespace Quest.Shared.Tests
{
    public sealed class RegistryHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh GUID-named key.
        /// </summary>
        private readonly string m_name = "QuestSharedTests" + Guid.NewGuid().ToString("N");
        private readonly string m_key;

        public RegistryHelperTests()
        {
            m_key = @"HKEY_CURRENT_USER\Software\" + m_name;
        }

        public void Dispose()
        {
            // Microsoft.Win32 is written out because Registry alone would resolve to the
            // Quest.Shared.Registry namespace here. Passing false lets the delete pass silently
            // when the test already removed the key.
            using (var software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true))
            {
                software.DeleteSubKeyTree(m_name, false);
            }
        }

        [Fact]
        public void ValuesAreSetReadListedAndDeleted()
        {
            RegistryHelper.SetValue(m_key, "Size", 42, true);
            RegistryHelper.SetValue(m_key, "Name", "quest");

            Assert.Equal(42, RegistryHelper.GetValue(m_key, "Size"));
            Assert.Equal("quest", RegistryHelper.GetValue(m_key, "Name"));
            // Sorted because the tests do not rely on the order names come back in.
            Assert.Equal(new[] { "Name", "Size" }, Sorted(RegistryHelper.GetValueNames(m_key)));

            RegistryHelper.DeleteValue(m_key, "Size");
            Assert.Equal(new[] { "Name" }, RegistryHelper.GetValueNames(m_key));
            Assert.Null(RegistryHelper.GetValue(m_key, "Size"));
        }

        [Fact]
        public void KeysAreCreatedListedClearedAndDeleted()
        {
            Assert.False(RegistryHelper.KeyExists(m_key));
            // Leading spaces in the path are accepted.
            RegistryHelper.CreateKey("  " + m_key);
            Assert.True(RegistryHelper.KeyExists(m_key));

            using (var software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true))
            {
                // One call creates both a and b below the test key; Close releases the returned
                // handle.
                RegistryHelper.CreateSubKey(software, m_name + @"\a\b").Close();
                using (var nested = RegistryHelper.OpenSubKey(software, m_name + @"\a\b", true))
                {
                    nested.SetValue("Depth", 2);
                }
                Assert.Null(RegistryHelper.OpenSubKey(software, m_name + @"\missing\b", false));
            }
            RegistryHelper.CreateKey(m_key + @"\c");
            RegistryHelper.SetValue(m_key, "Value", 1);
            Assert.Equal(new[] { "a", "c" }, Sorted(RegistryHelper.GetSubKeyNames(m_key)));
            Assert.Equal(2, RegistryHelper.GetValue(m_key + @"\a\b", "Depth"));

            // ClearKey empties the key of subkeys and values but keeps the key itself.
            RegistryHelper.ClearKey(m_key);
            Assert.True(RegistryHelper.KeyExists(m_key));
            Assert.Empty(RegistryHelper.GetSubKeyNames(m_key));
            Assert.Empty(RegistryHelper.GetValueNames(m_key));

            RegistryHelper.CreateKey(m_key + @"\d\e");
            // Deleting without recursion fails while a subkey remains; recursion removes the whole
            // tree.
            Assert.Throws<InvalidOperationException>(() => RegistryHelper.DeleteKey(m_key, false));
            RegistryHelper.DeleteKey(m_key + @"\d\e", false);
            RegistryHelper.DeleteKey(m_key, true);
            Assert.False(RegistryHelper.KeyExists(m_key));

            // An unknown root name fails with an ApplicationException.
            var error = Assert.Throws<ApplicationException>(() => RegistryHelper.KeyExists(@"HKEY_NOWHERE\Software"));
            Assert.Equal("Wrong base registry key.", error.Message);
        }

        private static string[] Sorted(string[] names)
        {
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }
    }
}
