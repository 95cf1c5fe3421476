/*
 * Checks two model data contracts: a UserInfo written and read back keeps its scalar fields and
 * both access dictionaries but loses UserType, and a LookupSet groups its items by name.
 */
using System.IO;
using System.Runtime.Serialization;
using MELBEREN.AddIn.Model;
using Xunit;

namespace KI.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Serializes into one memory stream and reads the same stream back, so the result holds
        /// only what the contract carries.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, value);
                // Without rewinding, ReadObject would start at the end of the written data.
                ms.Position = 0;
                return (T)serializer.ReadObject(ms);
            }
        }

        [Fact]
        public void UserInfoKeepsItsValuesThroughTheContract()
        {
            var user = new UserInfo { UserID = 7, UserCode = "U007", UserName = "张三", SMSEnabled = true, UserType = new UserType { UserTypeID = 6 } };
            user.UserObjectAccessInfo["Order"] = "rw";
            user.UserFuncAccessInfo[3] = "view";

            UserInfo back = RoundTrip(user);

            Assert.Equal(7, back.UserID);
            Assert.Equal("U007", back.UserCode);
            Assert.Equal("张三", back.UserName);
            Assert.True(back.SMSEnabled);
            Assert.Equal("rw", back.UserObjectAccessInfo["Order"]);
            Assert.Equal("view", back.UserFuncAccessInfo[3]);
            // UserType is kept out of the contract.
            Assert.Null(back.UserType);
        }

        [Fact]
        public void LookupSetGroupsByName()
        {
            var set = new LookupSet();
            // The expected values pin the grouping rules. GetGroupNames keeps A and a apart, in
            // first-appearance order, with null as a name of its own. FindGroup("a") matches A, a
            // and A, which is three items. An unknown name gives an empty list rather than null.
            foreach (string name in new[] { "A", "a", "B", null, "A", null })
            {
                set.Items.Add(new LookupSet { Name = name, Text = name ?? "-" });
            }

            Assert.Equal(new[] { "A", "a", "B", null }, set.GetGroupNames());
            Assert.Equal(3, set.FindGroup("a").Count);
            Assert.Equal(2, set.FindGroup(null).Count);
            Assert.Empty(set.FindGroup("C"));
        }
    }
}
