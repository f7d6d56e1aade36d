using System;

namespace QuadaTra.GeneralClass
{
    public class ProgramCommand
    {
        string _runProgram;
        string RunProgram
        {
            get
            {
                return _runProgram;
            }
            set
            {
                RunProgram = value;
            }
        }
        
        public ProgramCommand(string command)
        {
            string lastpart = command.Substring(command.IndexOf(':') + 3);
            if(lastpart.Substring(0,lastpart.LastIndexOf('/'))== "Run")
                _runProgram = lastpart.Substring(lastpart.IndexOf('/')+1);
        }

        public override string ToString()
        {
            return _runProgram;
        }
    }
}
