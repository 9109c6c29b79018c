// The stubs program: `mono Hosts.exe DATA` starts every stand-in listener on the data folder DATA
// and runs until stopped.
using System;
using System.Threading;

namespace Hosts
{
    static class Program
    {
        static void Main(string[] args)
        {
            new SqlServerHost(args[0]).Start();
            new MongoHost(args[0]).Start();
            new WebHost(args[0]).Start();
            Console.WriteLine("Stand-ins listening on 127.0.0.1: SQL Server 1433, MongoDB 27017, web 8089; data " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
