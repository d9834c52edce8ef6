/*
 * Exercises LANVOTO's ComDBReadinfo and CheckDog against a fake image file, elep.dev, in the
 * working directory. The constructor deletes that file before every test, so only tests that call
 * PlugDog see one, with the entry count as its first field.
 */
using System.IO;
using Xunit;

namespace Dog.Tests
{
    // 替身加密狗即工作目录中的 elep.dev：用到它的测试都在这一个类里，不会同时运行
    public class LANVOTOTests
    {
        private const string DogError = "软件狗有错，请检查！";

        public LANVOTOTests()
        {
            //拔出加密狗
            File.Delete("elep.dev");
        }

        //插入加密狗：1152 处起每 16 字节一项，空格补齐
        private static void PlugDog(params string[] Fields)
        {
            // Each NUL is one byte in UTF-8, so the fields start at byte 1152.
            string Image = new string('\0', 1152);
            foreach (string Field in Fields)
            {
                Image += Field.PadRight(16);
            }
            File.WriteAllText("elep.dev", Image);
        }

        [Fact]
        public void ComDBReadinfo_joins_the_entries_with_commas()
        {
            // DJDB-00000000001 is exactly 16 characters, so it fills its slot without padding.
            PlugDog("2", "ZJ", "DJDB-00000000001");
            Assert.Equal("ZJ,DJDB-00000000001", LANVOTO.ComDBReadinfo());
        }

        [Fact]
        public void ComDBReadinfo_answers_the_error_without_a_dongle_or_with_a_count_that_is_not_a_number()
        {
            Assert.Equal(DogError, LANVOTO.ComDBReadinfo());
            PlugDog("x", "ZJ");
            Assert.Equal(DogError, LANVOTO.ComDBReadinfo());
        }

        [Fact]
        public void ComDBReadinfo_skips_the_entries_it_cannot_read()
        {
            // The count says three but only two entries follow, and the absent third is left out
            // of the result.
            PlugDog("3", "ZJ", "DJDB");
            Assert.Equal("ZJ,DJDB", LANVOTO.ComDBReadinfo());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CheckDog_refuses_without_a_dongle_that_signs(bool Plugged)
        {
            if (Plugged)
            {
                PlugDog("0");
            }
            Assert.False(LANVOTO.CheckDog("comdb"));
            Assert.False(LANVOTO.CheckDog());
        }
    }
}
