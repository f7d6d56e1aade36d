using System.Text.RegularExpressions;
using CalneRexNas;
using GeneralTools;
using QuadaTra.GeneralClass;
using Xunit;

namespace CalneRexTools.Tests
{
    public class LoginTests
    {
        private const string Nas = "http://127.0.0.4";

        private static NasServer StartNas()
        {
            NasServer nas = new NasServer("127.0.0.4", "Nas", "CR-400", "SN1", "2.1.0", "00-11-22-33-44-55", "admin", "pw", false);
            nas.Start();
            return nas;
        }

        [Fact]
        public void LoginGivesAKeyForTheRightAccountOnly()
        {
            using (StartNas())
            {
                string key = new HttpCommand(Nas + "/CalneRex/Index/app.php", "username=admin&password=pw").POSTCommand();
                Assert.Matches("^[0-9a-f]{32}$", key);
                Assert.Equal("false", new HttpCommand(Nas + "/CalneRex/Index/app.php", "username=admin&password=wrong").POSTCommand());
            }
        }

        [Fact]
        public void ResetReachesTheNasAfterTheLockCheck()
        {
            using (NasServer nas = StartNas())
            {
                string key = new HttpCommand(Nas + "/CalneRex/Index/app.php", "username=admin&password=pw").POSTCommand();
                string strParam = "username=admin&key=" + key;

                Assert.Equal("false", new HttpCommand(Nas + "/CalneRex/app/appcommand.php", strParam + "&command=CheckSystemLock").POSTCommand());
                new HttpCommand(Nas + "/CalneRex/app/appcommand.php", strParam + "&command=restore").POSTCommand();
                // "stale" was never issued as a key, so this call gets "false" and is not
                // recorded; Commands therefore ends up holding only "restore".
                new HttpCommand(Nas + "/CalneRex/app/appcommand.php", "username=admin&key=stale&command=reboot").POSTCommand();

                Assert.Equal(new[] { "restore" }, nas.Commands);
            }
        }

        [Fact]
        public void RememberedAccountReadsBackFromItsEncryptedLine()
        {
            // The last argument picks the direction: true yields the stored text and false reads
            // it back, as this round trip relies on.
            string saved = DataEncrypt.Encrypt("Nas|127.0.0.4|admin|pw", "DES_KEY!", "DES_IV!!", true);

            // The pipe is escaped because a bare "|" in a regex means alternation. The fields are
            // 0 host name, 1 address, 2 user, 3 password.
            string[] readfromfile = Regex.Split(DataEncrypt.Encrypt(saved, "DES_KEY!", "DES_IV!!", false), @"\|");

            Assert.NotEqual("Nas|127.0.0.4|admin|pw", saved);
            Assert.Equal(new[] { "127.0.0.4", "admin", "pw" }, new[] { readfromfile[1], readfromfile[2], readfromfile[3] });
        }
    }
}
