/*
 * Entry point that registers one Service1 instance with the Windows service control manager and
 * blocks in ServiceBase.Run.
 */
using System.ServiceProcess;

namespace ACUpdate
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new Service1() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
