/*
 * Holds a host, account and password, set through the constructor or the properties, and runs one
 * command over SSH with SSH.NET per call, returning the command's output text. Each call opens and
 * closes its own connection and writes the command and its result to the "Command" and "Result"
 * logs.
 */
using System.Text;
using Renci.SshNet;

namespace GeneralTools
{
    /// <summary>
    /// Execute ssh command to calnerex device
    /// </summary>
    public class SSHCommand
    {
        private string _host;
        private string _account;
        private string _password;

        public string Host
        {
            set { this._host = value; }
            get { return this._host; }
        }

        public string Account
        {
            set { this._account = value; }
            get { return this._account; }
        }

        public string Password
        {
            set { this._password = value; }
            get { return this._password; }
        }

        public SSHCommand()
        {
        }

        public SSHCommand(string Host, string Account, string Password)
        {
            this._host = Host;
            this._account = Account;
            this._password = Password;
        }

        public string ExecuteCmd(string cmd, Encoding encode)
        {
            string result = "";
            // Host, account and password must be set before this call. The using block disposes
            // the client even when Connect or Execute throws, and those exceptions pass to the
            // caller.
            using (var client = new SshClient(new PasswordConnectionInfo(_host, _account, _password)))
            {
                client.Connect();
                WriteToLog.Write("Command", cmd);
                // Execute blocks until the remote command ends and returns its output.
                result = client.CreateCommand(cmd, encode).Execute();
                WriteToLog.Write("Result", result);
                client.Disconnect();
            }

            return result;
        }
    }
}
