/*
 * Runs an interactive command console that reads one command per pass, runs it, and then either
 * runs another pass or hands control to external programs. Main reads the system directory and
 * user name from HKEY_CURRENT_USER\OBVIREX_SYSTEM_DATA, prints a prompt and sends the typed text
 * through a switch, while helpers print files, change the stored user name and print the banner.
 * State that must outlive a pass, such as the superuser flag, the password retry count and the
 * sysInfo call count, lives in static fields, because each new pass is a fresh recursive call of
 * Main. Commands that end the session set IsExitWithDC, and the exit branch then uses
 * IsSTASBootOptions and IsShutdownSystem to decide whether to write registry values and which
 * argument to start SPS.exe with.
 */
namespace DevConsole2._0
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using Microsoft.Win32;

    class Program
    {
        /// <summary>
        /// Boot program process whose file name and working directory are filled in on every pass
        /// of Main; it is started only from the exit branch at the end of Main, with "STASBootMode"
        /// or "-dbm" as its argument.
        /// </summary>
        static Process sps = new Process();
        /// <summary>
        /// Set to true on the first pass so the banner from WindowSettings is printed once at
        /// start-up; later passes skip it unless "help" prints it again.
        /// </summary>
        static bool IsFirstL = false;
        /// <summary>
        /// Superuser flag: it switches the prompt to blue and makes sysSPStart list and accept
        /// option 4. It is turned on by the correct password and turned off by entering
        /// LANLETIXMode again.
        /// </summary>
        static bool IsLANLETIXMode = false;
        /// <summary>
        /// When true after a command, Main stops calling itself and runs the exit branch instead of
        /// starting another pass.
        /// </summary>
        static bool IsExitWithDC = false;
        /// <summary>
        /// Set by sysSPStart options 1 to 3, which have already started SSPHost.exe; it keeps the
        /// exit branch from also starting SPS.exe with "-dbm".
        /// </summary>
        static bool IsShutdownSystem = false;
        /// <summary>
        /// Set only by STASBootOptions; it makes the exit branch reset both SPS_Data mode values to
        /// "None" and start SPS.exe in "STASBootMode".
        /// </summary>
        static bool IsSTASBootOptions = false;
        /// <summary>
        /// Wrong password attempts so far. It is compared with MaxRetry + 1 in the LANLETIXMode
        /// case, so once it reaches 3 no further attempts are accepted until the program restarts.
        /// </summary>
        static int IARSTModePassRetry = 0;
        /// <summary>
        /// Counts sysInfo calls in a row; see the comment inside the sysInfo case for the reset
        /// rules.
        /// </summary>
        static int sysInfoCallCount = 0;
        /// <summary>
        /// Initial value only; Main overwrites it from the MainUserName registry value before the
        /// first prompt.
        /// </summary>
        static string userName = "LANLETIX";
        /// <summary>
        /// Copy of userName taken just before UserNameReset runs, which needs it because it
        /// overwrites userName with the raw input before validating it.
        /// </summary>
        static string lastUsername = "";
        /// <summary>
        /// Value that the line typed after the LANLETIXMode command is compared with, as an exact,
        /// case-sensitive string match.
        /// </summary>
        static string LANLETIXModePass = "<LANLETIX_MODE_PASSWORD>";
        /// <summary>
        /// Root folder read from the registry in Main; every path to SPS.exe, SSPHost.exe and
        /// LANLETIXSerialPortHost.exe is built by appending a backslash path to it.
        /// </summary>
        static string OBVIREXSysDirectory = "";
        /// <summary>
        /// Help text printed line by line by the "help" command. The switch matches the command
        /// names exactly and case-sensitively, so this list must be updated by hand to match the
        /// cases.
        /// </summary>
        static string[] comands = {
            "help - выводит список доступных команд;",
            "LANLETIXMode - запускает режим суперпользователя;",
            "clear - очищает терминал;",
            "openFile - выводит в терминал текст из файла указанного в поле ввода;",
            "exit - выход из DevConsole2.0 и запуск пользовательского окружения;",
            "sysSPStart - выключает или перезагружает систему;",
            "userNameReset - изменяет текущее имя пользователя;",
            "sysInfo - выводит информацию о системе OBVIREX;",
            "winDeskStart - запускает рабочий стол Windows;",
            "comDetect - выводит список всех COM портов, к которым подключены микроконтроллеры arduino(встроенное ПО OBVIREX);",
            "WinCMD - запускает командную строку Windows;",
            "redactFile - запускает приложение блокнот для открытия и редактирования txt файлов;",
            "STASBootOptions - запускает экран 'Параметры загрузки OBVIREX', позоляющий выбрать режим," +
            " в котором система будет загружена повторно."
        };
        /// <summary>
        /// Inputs that the default case checks with exact matches; a match clears the screen and
        /// never returns.
        /// </summary>
        static string[] BadComands = {"ivanlox", "ivanLox", "Иван лох"};
        /// <summary>
        /// Shutdown menu for sysSPStart. Outside superuser mode only the first Length - 1 entries
        /// (three) are shown, so the last entry must stay the superuser-only option.
        /// </summary>
        static string[] SPSComands = {
            "1 - полное выключение и блокировка системы.",
            "2 - полная перезагрузка системы, включающая полное выключение электрооборудувания авто(кроме микроконтроллеров)" +
            " и последующее их включение.",
            "3 - перезагрузка бортового ПК.",
            "4 - полная перезагрузка встроенного АО и ПО(включающая полную перезагрузку микроконтроллеров, электрооборудувания авто" +
            " и бортового ПК)."
        };
        /// <summary>
        /// Lines printed in cyan on every third sysInfo call in a row; the empty entries only add
        /// vertical spacing before the last line.
        /// </summary>
        static string[] ObvirexCredits = {
            "Иван Петров - директор LANLETIX mechanic studio, инженер, глав программист",
            "Сергей Смирнов - асистент директора и программиста, спонсор поекта",
            "Олег Кузнецов - водитель-испытатель, тестировщик",
            "Анна Орлова - водитель-испытатель",
            "Павел Соколов - инженер",
            "Дмитрий Волков - асистент инженеров",
            "",
            "",
            "",
            "",
            "                           Николай Морозов - идея создания и наименования электромобиля"
        };

        /// <summary>
        /// Runs one prompt-and-command pass, then calls itself for the next pass until a command
        /// sets IsExitWithDC. Because of this, locals do not carry over between passes and only
        /// static fields do.
        /// </summary>
        static void Main()
        {
            // Requires the OBVIREX_SYSTEM_DATA key and its OBVIREX_SYS_DIRECTORY value to exist
            // under HKEY_CURRENT_USER; OpenSubKey returns null for a missing key, so Main fails
            // here before any prompt is shown.
            OBVIREXSysDirectory = Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA").GetValue("OBVIREX_SYS_DIRECTORY").ToString();
            sps.StartInfo.FileName = OBVIREXSysDirectory + "\\STAS32\\OBVIREXBoot\\SPS.exe";
            sps.StartInfo.WorkingDirectory = OBVIREXSysDirectory + "\\STAS32\\OBVIREXBoot";

            // Reread on every pass, so a name saved by UserNameReset shows up in the next prompt.
            // A "/N" cancel works too, because the registry value was not changed.
            userName = Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_DevConsole_Data").GetValue("MainUserName").ToString();

            // IsFirstL is static, so the banner is printed on the first pass only, and not on each
            // recursive call.
            if (!IsFirstL)
            {
                IsFirstL = true;
                // Passing false skips the window size and position setup and only prints the
                // banner.
                WindowSettings(false);
            }

            Console.WriteLine(" ");

            if (IsLANLETIXMode)
            {
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.Write($"{userName}#ARSTMODE#OBVIREX's GOD@: ");
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.Write($"{userName}#OBVIREX@: ");
            }

            // Console.ReadLine returns null at the end of input; null matches no case label and
            // falls through to the default case.
            string command = Console.ReadLine();
            switch(command)
            {
                #region "helpBlock"
                case "help":
                    sysInfoCallCount = 0;
                    WindowSettings(false);
                    Console.WriteLine(" ");
                    Console.WriteLine("Comands:");
                    for (int i = 0; i < comands.Length; i++)
                    {
                        Console.WriteLine(comands[i]);
                    }
                    break;
                #endregion
                #region "LANLETIXModeBlock"
                // Toggles superuser mode: outside it, this asks for the password; inside it, this
                // leaves the mode without asking anything.
                case "LANLETIXMode":
                    sysInfoCallCount = 0;
                    // With MaxRetry 2, wrong attempts at counts 0 and 1 print the short message,
                    // the attempt at count 2 also prints the restart notice, and the count then
                    // reaches 3, so every later try hits the lockout branch below.
                    int MaxRetry = 2;
                    if (IARSTModePassRetry == MaxRetry + 1)
                    {
                        Console.WriteLine(" ");
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Для повторной попытки ввода пароля перезапустите DevConsole2.0!");
                    }
                    else
                    {
                        if (!IsLANLETIXMode)
                        {
                            Console.WriteLine(" ");
                            Console.ForegroundColor = ConsoleColor.White;
                            Console.Write("Введите пароль входа: ");
                            if (Console.ReadLine() == LANLETIXModePass)
                            {
                                Console.WriteLine(" ");
                                Console.ForegroundColor = ConsoleColor.DarkGreen;
                                Console.WriteLine("Пароль верный, доступ разрешён!");
                                // A correct password clears the count, so earlier wrong attempts
                                // do not shorten the lockout for a later session in the same run.
                                IARSTModePassRetry = 0;
                                IsLANLETIXMode = true;
                            }
                            else
                            {
                                Console.WriteLine(" ");
                                Console.ForegroundColor = ConsoleColor.Red;
                                if (IARSTModePassRetry < MaxRetry)
                                {
                                    Console.WriteLine("Пароль не верный, доступ запрещён!");
                                }
                                else
                                {
                                    Console.WriteLine("Пароль не верный, доступ запрещён!\nДля повторной попы" +
                                        "тки ввода пароля перезапустите DevConsole2.0!");
                                }
                                IARSTModePassRetry++;
                            }
                        }
                        else
                        {
                            IsLANLETIXMode = false;
                        }
                    }
                    break;
                #endregion
                #region "clearBlock"
                case "clear":
                    sysInfoCallCount = 0;
                    Console.Clear();
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("Вывод очищен...");
                    break;
                #endregion
                #region "exitBlock"
                // Only sets the exit flag; the exit branch at the end of Main then sets
                // STASShellMode to STASDesktop and starts SPS.exe with "-dbm".
                case "exit":
                    sysInfoCallCount = 0;
                    Console.Clear();
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine($"Выполняется выход...");
                    IsExitWithDC = true;
                    Console.WriteLine(" ");
                    break;
                #endregion
                #region "openFileBlock"
                case "openFile":
                    sysInfoCallCount = 0;
                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.Write("Введите путь к файлу, содержимое которого нужно вывести в терминал: ");
                    string path = Console.ReadLine();
                    OpenFile(path);
                    break;
                #endregion
                #region "sysSPStartBlock"
                case "sysSPStart":
                    sysInfoCallCount = 0;
                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("Выберите нужный вариант отключения системы из предложенных: ");
                    Console.WriteLine(" ");
                    // Number of menu lines to print: all four in superuser mode and three
                    // otherwise. Typing "4" outside superuser mode therefore falls into the
                    // unknown-protocol branch.
                    int SPSComandsMax = 0;
                    if (IsLANLETIXMode)
                    {
                        SPSComandsMax = SPSComands.Length;
                    }
                    else
                    {
                        SPSComandsMax = SPSComands.Length - 1;
                    }

                    for (int i = 0; i < SPSComandsMax; i++)
                    {
                        Console.WriteLine(SPSComands[i]);
                    }
                    Console.WriteLine(" ");
                    // Configured before the choice is read, but started only for options 1 to 3,
                    // each with its own argument: ShutdownSystem, RebootSystem or PCReboot.
                    Process SSPServicesCommandHost = new Process();
                    SSPServicesCommandHost.StartInfo.FileName = OBVIREXSysDirectory + "\\STAS32\\SSPHost.exe";
                    SSPServicesCommandHost.StartInfo.WorkingDirectory = OBVIREXSysDirectory + "\\STAS32";
                    Console.Write($"> ");
                    string SPSResult = Console.ReadLine();
                    if (SPSResult == "1")
                    {
                        Console.Clear();
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine("Выполняется выход... \n");
                        // Both flags are set so that Main ends after this pass and the exit branch
                        // does not also start SPS.exe.
                        IsExitWithDC = true;
                        IsShutdownSystem = true;
                        SSPServicesCommandHost.StartInfo.Arguments = "ShutdownSystem";
                        SSPServicesCommandHost.Start();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("Done...");
                        Console.ForegroundColor = ConsoleColor.White;
                    }
                    else if (SPSResult == "2")
                    {
                        Console.Clear();
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine("Выполняется выход... \n");
                        IsExitWithDC = true;
                        IsShutdownSystem = true;
                        SSPServicesCommandHost.StartInfo.Arguments = "RebootSystem";
                        SSPServicesCommandHost.Start();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("Done... \n");
                        Console.ForegroundColor = ConsoleColor.White;
                    }
                    else if (SPSResult == "3")
                    {
                        Console.Clear();
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine("Выполняется выход... \n");
                        IsExitWithDC = true;
                        IsShutdownSystem = true;
                        SSPServicesCommandHost.StartInfo.Arguments = "PCReboot";
                        SSPServicesCommandHost.Start();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("Done...");
                        Console.ForegroundColor = ConsoleColor.White;
                    }
                    else if (SPSResult == "4" && IsLANLETIXMode)
                    {
                        // Option 4 in superuser mode does nothing: no process is started and no
                        // exit flag is set, so the console simply runs another pass.
                        break;
                    }
                    else
                    {
                        // Prints the error once for each run of non-space characters, since 32 is
                        // the space character code. For example, "ab cd" prints it twice, "x"
                        // once, and an empty or all-space input prints nothing.
                        bool IsFirst = true;
                        for (int i = 0; i < SPSResult.Length; i++)
                        {
                            if (SPSResult[i] != 32)
                            {
                                if (IsFirst)
                                {
                                    IsFirst = false;
                                    // Clears the flag on invalid input so the exit branch behaves
                                    // as after a plain exit if the session ends later.
                                    IsShutdownSystem = false;
                                    Console.WriteLine(" ");
                                    Console.ForegroundColor = ConsoleColor.Red;
                                    Console.WriteLine($"{SPSResult} - неизвесный протокол! Попробуйте ещё раз.");
                                }
                            }
                            else
                            {
                                IsFirst = true;
                            }
                        }
                    }
                    break;
                #endregion
                #region "userNameResetBlock"
                // The current name is saved first so that answering "/N" in UserNameReset can restore it.
                case "userNameReset":
                    lastUsername = userName;
                    UserNameReset();
                    break;
                #endregion
                #region "sysInfoBlock"
                case "sysInfo":
                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine($"Software version: {Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_System_Version").GetValue("SoftWareVersion").ToString()}");
                    Console.WriteLine($"Hardware version: {Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_System_Version").GetValue("HardWareVersion").ToString()}\n");
                    Console.WriteLine($"WinOBVIREX by {Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_System_Version").GetValue("Copyright").ToString()}" +
                        $"\nPowered by Windows 10 Home, by (c) Microsoft Corporation. All rights reserved!\nAnd Windows 10 Lite, by Nik.");
                    // sysInfoCallCount counts consecutive sysInfo calls. Most other commands reset it to 0,
                    // and winDeskStart, WinCMD, STASBootOptions, comDetect and userNameReset leave
                    // it unchanged. Starting from 0, the first two calls raise it to 1 and then 2,
                    // and the third call prints the credits and resets it.
                    if (sysInfoCallCount > 1)
                    {
                        Console.WriteLine("\n\n\n\n\n");
                        Console.WriteLine("Это все те, кто работает над проектом OBVIREX: \n");
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        for (int i = 0; i < ObvirexCredits.Length; i++)
                        {
                            Console.WriteLine(ObvirexCredits[i]);
                        }
                        sysInfoCallCount = 0;
                    }
                    else
                    {
                        sysInfoCallCount++;
                    }                    
                    break;
                #endregion
                #region "winDeskStartBlock"
                // Does not change sysInfoCallCount and does not end the console; the desktop
                // program is started alongside it.
                case "winDeskStart":                    
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("\nВыполняется запуск рабочего стола Windows...\n");
                    try
                    {
                        // The config file must have at least three lines. Index 2 is the third
                        // line, which is set to "FALSE" before the file is written back; a shorter
                        // file throws IndexOutOfRangeException, which the catch below reports.
                        string[] STASStartConfigContent = File.ReadAllLines("C:\\Windows\\STASStartConfig.txt", Encoding.Default);
                        STASStartConfigContent[2] = "FALSE";                        
                        File.WriteAllLines("C:\\Windows\\STASStartConfig.txt", STASStartConfigContent);
                        Process dskStart = new Process();
                        // The file name has no folder, so where the program is found depends on
                        // the working directory and the system search rules for Process.Start.
                        dskStart.StartInfo.FileName = "OBVIREXInitialiser.exe";
                        dskStart.Start();
                    }
                    catch (Exception e)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("FAIL!\n");
                        Console.WriteLine($"Не удалось запустить рабочий стол Windows!\nКод ошибки: {e.Message}");
                    }
                    break;
                #endregion
                #region "STASBootOptionsBlock"
                // Only sets flags and ends the session; the registry reset and the SPS.exe start
                // in STASBootMode happen in the exit branch at the end of Main.
                case "STASBootOptions":
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("\nЗапуск параметров загрузки OBVIREX...\n");
                    IsExitWithDC = true;
                    IsSTASBootOptions = true;
                    Console.Clear();
                    Console.WriteLine("Выполняется выход...\n");
                    break;
                #endregion
                #region "winCMDBlock"
                case "WinCMD":
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("\nВыполняется запуск коммандной строки Windows...\n");
                    try
                    {
                        Process cmdStart = new Process();
                        // Starts a separate Windows command prompt; the console does not wait for
                        // it and runs another pass right away.
                        cmdStart.StartInfo.FileName = "cmd.exe";
                        cmdStart.Start();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("Done...");
                    }
                    catch (Exception e)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("FAIL!\n");
                        Console.WriteLine($"Не удалось открыть коммандную строку Windows!");
                        Console.WriteLine($"{e.Message}");
                    }
                    break;
                #endregion
                #region "redactFileBlock"
                case "redactFile":
                    sysInfoCallCount = 0;
                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.Write("Введите путь к файлу, содержимое которого нужно открыть для редактирования: ");
                    string path2 = Console.ReadLine();
                    Console.WriteLine(" ");
                    try
                    {
                        // A missing file is turned into an exception so that it is reported
                        // through the same catch as a failure to start Notepad.
                        if (File.Exists(path2))
                        {
                            Process notepadStart = new Process();
                            // The path is passed as the argument without quotes, so a path
                            // containing spaces may be split into several arguments by Notepad.
                            notepadStart.StartInfo.FileName = "notepad.exe";
                            notepadStart.StartInfo.Arguments = path2;
                            notepadStart.Start();
                            Console.ForegroundColor = ConsoleColor.DarkGreen;
                            Console.WriteLine("Done...");
                        }
                        else
                        {
                            throw new Exception("Файл по указанному пути не найден!");
                        }
                    }
                    catch(Exception e)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("FAIL!\n");
                        Console.WriteLine($"Cannot open file {path2} for redacting!");
                        Console.WriteLine($"{e.Message}");
                    }
                    break;
                #endregion
                #region "comDetectBlock"
                case "comDetect":
                    // Reads the "Reloading mode" value under SPS_Data. "DebuggerMode" starts the
                    // serial port host with /acd, "None" prints a hint, and any other value does
                    // nothing.
                    if (Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_Dyn_Data\\SPS_Data").GetValue("Reloading mode").ToString() == "DebuggerMode")
                    {
                        Process serialPortHost = new Process();
                        serialPortHost.StartInfo.Arguments = "/acd";
                        serialPortHost.StartInfo.FileName = OBVIREXSysDirectory + "\\STAS32\\LANLETIXSerialPortHost.exe";
                        serialPortHost.StartInfo.WorkingDirectory = OBVIREXSysDirectory + "\\STAS32";
                        serialPortHost.Start();
                    }
                    else if (Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_Dyn_Data\\SPS_Data").GetValue("Reloading mode").ToString() == "None")
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("\nПеред запуском COM Detector запустите систему в режиме отладки!");
                    }
                    break;
                #endregion
                #region "defualtBlock"
                // Runs for every input not matched above, including null and empty input. The
                // unknown-command message is printed at most once per pass because of
                // IsUnknownCommandShown, and never for an empty string.
                default:
                    sysInfoCallCount = 0;
                    bool IsUnknownCommandShown = false;
                    for (int i = 0; i < BadComands.Length; i++)
                    {
                        if (command == BadComands[i])
                        {
                            Console.Clear();
                            Console.BackgroundColor = ConsoleColor.Red;
                            Console.ForegroundColor = ConsoleColor.White;
                            // This loop has no exit, so a matching input keeps the program
                            // printing until the process is killed, and no later pass or exit
                            // branch runs.
                            while (true)
                            {
                                Console.WriteLine("Это ты зря!");
                                Console.WriteLine("ТЫ ИДИОТ! ХА-ХА-ХАХА-ХАХАХАХА!");
                            }
                        }
                        else if (command != "" && !IsUnknownCommandShown)
                        {
                            IsUnknownCommandShown = true;
                            Console.WriteLine(" ");
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("Неизвесная команда! Попробуйте ещё раз.");
                        }
                    }
                    break;
                #endregion
            }
            // Continues the command loop by recursion rather than by iteration; the exit branch
            // below runs once, in the deepest call, after which every earlier call returns.
            if (IsExitWithDC == false)
            {
                Main();
            }
            else
            {
                if(IsSTASBootOptions)
                {
                    // Both SPS_Data mode values are reset to "None" before SPS.exe is started in
                    // STASBootMode. OpenSubKey with true opens the key for writing, which SetValue
                    // needs.
                    Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_Dyn_Data\\SPS_Data", true).SetValue("Booting" +
                        " mode", "None");
                    Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_Dyn_Data\\SPS_Data", true).SetValue("Reload" +
                        "ing mode", "None");
                    sps.StartInfo.Arguments = "STASBootMode";
                    sps.Start();
                }
                else
                {
                    // After a sysSPStart shutdown choice, SSPHost.exe has already been started, so
                    // nothing else is launched here and the program simply ends.
                    if (IsShutdownSystem == false)
                    {
                        // Stores STASDesktop as the shell mode and then starts SPS.exe with
                        // "-dbm"; this is the path taken by the exit command.
                        Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_System_Config\\OBVIREX" +
                        "_Shell_Config", true).SetValue("STASShellMode", "STASDesktop");
                        sps.StartInfo.Arguments = "-dbm";
                        sps.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Prints every line of the file at path in dark blue, followed by "Done...". Any failure,
        /// including a missing file, is caught and printed, so the caller never sees an exception.
        /// </summary>
        static void OpenFile(string path)
        {
            Console.WriteLine(" ");

            try
            {
                // A missing file is thrown as an exception so that it shares the error output with
                // read failures such as denied access or an invalid path.
                if (File.Exists(path))
                {
                    Console.ForegroundColor = ConsoleColor.DarkBlue;
                    // Encoding.Default decodes the file with the system's default code page on
                    // .NET Framework, and with UTF-8 on .NET Core and later.
                    string[] fileLines = File.ReadAllLines(path, Encoding.Default);
                    for (int i = 0; i < fileLines.Length; i++)
                    {
                        Console.WriteLine(fileLines[i]);
                    }

                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    Console.WriteLine("Done...");
                }
                else
                {
                    throw new Exception("Файл по указанному пути не найден!");
                }
            }
            catch (Exception e)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("FAIL!\n");
                Console.WriteLine($"Cannot open file {path} for writing!");
                Console.WriteLine($"{e.Message}");
            }
        }

        /// <summary>
        /// Asks for a new user name and stores it under MainUserName. "/N" cancels and restores
        /// lastUsername. An empty answer fails and asks again by calling UserNameReset recursively until the
        /// answer is valid.
        /// </summary>
        static void UserNameReset()
        {
            Console.WriteLine(" ");
            Console.ForegroundColor = ConsoleColor.White;
            Console.Write("Введите свой новый userName: ");
            // userName is replaced before validation, which is why the caller saves lastUsername
            // first; "/N" restores the saved value from it.
            userName = Console.ReadLine();
            try
            {
                // Only a non-empty name other than "/N" is written to the registry, and Main reads
                // it back on its next pass.
                if (userName.Length > 0 && userName != "/N")
                {
                    Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_DevConsole_Data", true).SetValue("MainUserName", userName);
                    Console.WriteLine(" ");
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    Console.WriteLine("Done...\n");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine($"Приветствуем, {userName}!");
                }
                else
                {
                    if (userName.Length == 0)
                    {
                        // An empty line is turned into an exception so that the catch below shows
                        // the hint and asks again.
                        throw new Exception("Ваш userName должен содержать хотя бы один символ!");
                    }
                    else if (userName == "/N")
                    {
                        Console.WriteLine(" ");
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine("Отмена изменения имени пользователя... \n");
                        userName = lastUsername;
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("Done...\n");
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine($"Приветствуем занаво, {userName}!");
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(" ");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("FAIL!\n");
                Console.WriteLine($"{e.Message}");
                // The hint about "/N" depends on the message text being exactly the one thrown
                // above; other failures, such as a null input or a registry write error, print
                // their own message and ask again without the hint.
                if (e.Message == "Ваш userName должен содержать хотя бы один символ!")
                {
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine("Если вы не хотите его изменять, введите '/N'.");
                }
                // Each retry is a new nested call, and the method returns only after a valid name
                // or "/N" has been entered.
                UserNameReset();
            }
        }

        static void WindowSettings(bool IsFirstStart)
        {
            if (IsFirstStart == true)
            {
                // SetWindowSize uses character columns and rows, and throws if the values are
                // larger than the screen allows.
                Console.SetWindowSize(1000, 1000);
                Console.SetWindowPosition(1000, 680);
                Console.CursorSize = 20;
            }

            Console.WriteLine(" ");
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("------------------------------------------------------------ DevConsole2.0 ------------------------------------------------------------");
            Console.WriteLine($"                        by {Registry.CurrentUser.OpenSubKey("OBVIREX_SYSTEM_DATA\\OBVIREX_System_Version").GetValue("Copyright").ToString()}");
        }
    }
}
