// Stand-in for "rundll32.exe printui.dll,PrintUIEntry" over the spooler stand-in (Spooler.cs):
//   /if /b name [/f inf] /r port /m model [/u]  install a printer; with /f the .inf must exist and
//                                              list the model, without it the driver must be installed
//   /ia /f inf /m model                        install a driver
//   /dl /n name                                delete a printer
//   /dd /m model                               delete a driver
//   /p /n name                                 print the printer's settings
// /q is accepted and changes nothing. Exit code 0 on success, 1 with a message on failure.
// "rundll32.exe --seed" makes the keys a fresh Windows (and the program's installer) leaves, for the host script.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using StandIn;

static class Program
{
    static int Main(string[] args)
    {
        try
        {
            if (args.Length == 1 && args[0] == "--seed")
                Seed();
            else
                PrintUIEntry(Options(args));
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("printui: " + e.Message);
            return 1;
        }
    }

    static Dictionary<string, string> Options(string[] args)
    {
        var options = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i].TrimEnd(',');
            if (!arg.StartsWith("/"))
                continue;
            bool takesValue = "/b /f /r /m /n /a".Contains(arg) && i + 1 < args.Length;
            options[arg] = takesValue ? args[++i] : "";
        }
        return options;
    }

    static void PrintUIEntry(Dictionary<string, string> o)
    {
        if (o.ContainsKey("/if"))
        {
            InstallDriver(o);
            Spooler.AddPrinter(o["/b"], o["/m"], o["/r"]);
        }
        else if (o.ContainsKey("/ia"))
            InstallDriver(o);
        else if (o.ContainsKey("/dl"))
        {
            if (!Spooler.Exists(o["/n"]))
                throw new InvalidOperationException("no such printer: " + o["/n"]);
            Spooler.DeletePrinter(o["/n"]);
        }
        else if (o.ContainsKey("/dd"))
        {
            if (!Spooler.DriverInstalled(o["/m"]))
                throw new InvalidOperationException("no such driver: " + o["/m"]);
            Registry.LocalMachine.DeleteSubKeyTree(Spooler.Drivers + @"\" + o["/m"]);
        }
        else if (o.ContainsKey("/p"))
        {
            using (var key = Spooler.PrinterKey(o["/n"]))
            {
                if (key == null || !Spooler.Exists(o["/n"]))
                    throw new InvalidOperationException("no such printer: " + o["/n"]);
                Console.WriteLine("Printer: " + Spooler.Queue(o["/n"]));
                foreach (var name in new[] { "Printer Driver", "Port", "Attributes" })
                    Console.WriteLine(name + ": " + key.GetValue(name));
                var devmode = key.GetValue("Default DevMode") as byte[];
                if (devmode != null && devmode.Length >= 94)
                    Console.WriteLine("Paper: " + BitConverter.ToInt16(devmode, 78) + ", Color: " + BitConverter.ToInt16(devmode, 92));
            }
        }
        else
            throw new InvalidOperationException("unsupported command");
    }

    /// <summary>With /f the .inf must exist and list the model; without it the driver must be there already.</summary>
    static void InstallDriver(Dictionary<string, string> o)
    {
        string model = o["/m"];
        if (!o.ContainsKey("/f"))
        {
            if (!Spooler.DriverInstalled(model))
                throw new InvalidOperationException("driver not installed: " + model);
            return;
        }
        if (!File.Exists(o["/f"]) || File.ReadAllText(o["/f"]).IndexOf("\"" + model + "\"", StringComparison.OrdinalIgnoreCase) < 0)
            throw new InvalidOperationException("the .inf does not list " + model + ": " + o["/f"]);
        Spooler.InstallDriver(model, o["/f"]);
    }

    static void Seed()
    {
        foreach (var path in new[] { Spooler.Printers, Spooler.Ports, Spooler.Drivers, Spooler.Print + @"\Restore\Printers", @"Software\JalvaNorClient" })
            Registry.LocalMachine.CreateSubKey(path).Close();
        Registry.CurrentUser.CreateSubKey(@"Printers\DevModePerUser").Close();
        foreach (var service in new Dictionary<string, int> { { "Spooler", 4 }, { "Add Add Add", 1 } })
            using (var key = Registry.LocalMachine.OpenSubKey(Spooler.Services + @"\" + service.Key))
                if (key == null)
                    Registry.LocalMachine.CreateSubKey(Spooler.Services + @"\" + service.Key).SetValue("State", service.Value, RegistryValueKind.DWord);
    }
}
