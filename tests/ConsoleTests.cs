/*
 * Runs the console as a child process through stubs/start and checks what it prints and what it
 * leaves behind. Run feeds every line on standard input at once, closes it, and returns all
 * output. Registry reads the XML files that the console writes under HOME/.mono/registry. Count
 * tallies how often a message appears. Each test gets its own temporary HOME, so tests that call
 * Run twice see the state left by their first run, such as a stored user name or boot modes.
 */
using System.Diagnostics;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace DevConsole2._0.Tests;

/// <summary>
/// Each test boots the console through stubs/start with a new HOME, types its lines and reads
/// everything printed, the stand-ins' lines included. Every input ends with a command that ends
/// the console, because at the end of input the prompt repeats without end.
/// </summary>
public class ConsoleTests : IDisposable
{
    /// <summary>
    /// The prompt before any user name or mode is set. Tests split the output on it to see what
    /// each command printed.
    /// </summary>
    const string Prompt = "LANLETIX#OBVIREX@: ";
    /// <summary>
    /// The password that LANLETIXMode accepts.
    /// </summary>
    const string Password = "<LANLETIX_MODE_PASSWORD>";

    /// <summary>
    /// Four directories up from the test assembly's folder, where stubs/start is resolved.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty HOME.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory("devconsole-").FullName;

    /// <summary>
    /// Deletes recursively, including the registry files and config files the console wrote.
    /// </summary>
    public void Dispose() => Directory.Delete(home, true);

    string Run(params string[] lines)
    {
        var start = new ProcessStartInfo(Path.Combine(Root, "stubs/start"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        start.Environment["HOME"] = home;
        start.Environment["LANG"] = "C.UTF-8";
        using var console = Process.Start(start)!;
        // Starts reading before writing, so a full output pipe cannot block the child while input
        // is still being sent.
        var output = console.StandardOutput.ReadToEndAsync();
        console.StandardInput.Write(string.Join("\n", lines) + "\n");
        console.StandardInput.Close();
        // Input is already closed at this point, so a console that never ends shows up as a
        // timeout instead of a hung test.
        if (!output.Wait(TimeSpan.FromSeconds(30)))
        {
            // Kills the whole process tree, including any processes the stubs started.
            console.Kill(true);
            Assert.Fail("the console did not end");
        }
        return output.Result;
    }

    /// <summary>
    /// The key is lowercased to form the folder path. Single throws if no value element, or more
    /// than one, has that name.
    /// </summary>
    string Registry(string key, string name) =>
        XDocument.Load(Path.Combine(home, ".mono/registry/CurrentUser", key.ToLowerInvariant(), "values.xml"))
            .Root!.Elements("value").Single(v => (string?)v.Attribute("name") == name).Value;

    /// <summary>
    /// Counts occurrences that do not overlap. For example, "a-b-c".Split("-") gives 3 parts, so
    /// the count is 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void StartShowsHeaderAndHelpListsCommands()
    {
        var output = Run("help", "foo", "", "exit");

        Assert.Contains("by LANLETIX mechanic studio", output);
        foreach (var command in new[] { "help", "LANLETIXMode", "clear", "openFile", "exit", "sysSPStart",
            "userNameReset", "sysInfo", "winDeskStart", "comDetect", "WinCMD", "redactFile", "STASBootOptions" })
        {
            Assert.Contains("\n" + command + " - ", output);
        }
        // Only "foo" is reported as unknown. The empty line produces no message.
        Assert.Equal(1, Count(output, "Неизвесная команда!"));
        var afterPrompts = output.Split(Prompt);
        // There are four prompts, for help, foo, the empty line and exit, so the output splits
        // into 5 parts.
        Assert.Equal(5, afterPrompts.Length);
        // Part 3 follows the prompt where the empty line was entered, so an empty line prints
        // nothing.
        Assert.Equal("", afterPrompts[3].Trim());
    }

    [Fact]
    public void LANLETIXModeTogglesWithPasswordAndRefusesAfterThreeWrongOnes()
    {
        // The correct password enters the mode. The next call leaves it without asking again,
        // which is why there are 4 password prompts for 5 calls. Then x, y and z are the three
        // wrong tries.
        var output = Run("LANLETIXMode", Password, "LANLETIXMode",
            "LANLETIXMode", "x", "LANLETIXMode", "y", "LANLETIXMode", "z", "LANLETIXMode", "exit");

        Assert.Contains("LANLETIX#ARSTMODE#OBVIREX's GOD@: ", output);
        // A plain prompt after the mode prompt shows that the second call switched the mode off.
        Assert.True(output.LastIndexOf(Prompt) > output.IndexOf("#ARSTMODE#"));
        Assert.Equal(1, Count(output, "#ARSTMODE#"));
        Assert.Equal(4, Count(output, "Введите пароль входа"));
        Assert.Equal(3, Count(output, "Пароль не верный"));
        Assert.Equal(2, Count(output, "Для повторной попытки ввода пароля перезапустите DevConsole2.0!"));
    }

    [Fact]
    public void ClearPrintsCleared()
    {
        Assert.Contains("Вывод очищен...", Run("clear", "exit"));
    }

    [Fact]
    public void OpenFilePrintsLinesOrFails()
    {
        var file = Path.Combine(home, "note.txt");
        File.WriteAllLines(file, new[] { "первая строка", "second line" });

        var output = Run("openFile", file, "openFile", file + ".missing", "exit");

        // Lines come out in file order, and the Cyrillic text survives because of the UTF-8
        // settings in Run.
        Assert.Contains("первая строка\nsecond line\n", output);
        Assert.Contains("Done...", output);
        Assert.Contains("FAIL!", output);
        Assert.Contains("Файл по указанному пути не найден!", output);
        // Only exit launches SPS, so neither openFile run does.
        Assert.Equal(1, Count(output, "SPS.exe -dbm"));
    }

    [Fact]
    public void ExitStartsSPSInDesktopMode()
    {
        var output = Run("exit");

        Assert.Contains("SPS.exe -dbm", output);
        Assert.Equal("STASDesktop", Registry("OBVIREX_SYSTEM_DATA/OBVIREX_System_Config/OBVIREX_Shell_Config", "STASShellMode"));
    }

    [Fact]
    public void SysSPStartRejectsUnknownAnswersAndRebootsWithoutSPS()
    {
        // There is no exit here: answer 2 must end the console itself.
        var output = Run("sysSPStart", "a b", "LANLETIXMode", Password, "sysSPStart", "2");

        Assert.Equal(2, Count(output, "a b - неизвесный протокол!"));
        Assert.Equal(2, Count(output, "\n1 - полное выключение"));
        // Option 4 is listed in only one of the two menus.
        Assert.Equal(1, Count(output, "\n4 - полная перезагрузка"));
        Assert.Contains("SSPHost.exe RebootSystem", output);
        Assert.DoesNotContain("SPS.exe", output);
    }

    [Fact]
    public void UserNameResetStoresNameAndCancelKeepsIt()
    {
        var output = Run("userNameReset", "Ivan", "exit");
        Assert.Contains("Ivan#OBVIREX@: ", output);

        // This second run uses the same HOME, so the name stored by the first run is loaded at
        // start.
        output = Run("userNameReset", "", "/N", "exit");

        // The first thing after the header is already the stored name's prompt.
        Assert.StartsWith("Ivan#OBVIREX@: ", output.Split("by LANLETIX mechanic studio")[1].Trim());
        Assert.Contains("FAIL!", output);
        Assert.Contains("Если вы не хотите его изменять, введите '/N'.", output);
        Assert.Equal(2, Count(output, "Введите свой новый userName"));
        Assert.Contains("Ivan#OBVIREX@: ", output.Split("Приветствуем занаво, Ivan!")[1]);
        Assert.Equal("Ivan", Registry("OBVIREX_SYSTEM_DATA/OBVIREX_DevConsole_Data", "MainUserName"));
        Assert.Equal(1, Count(output, "SPS.exe -dbm"));
    }

    [Fact]
    public void SysInfoPrintsVersionsAndCreditsOnThirdCall()
    {
        var output = Run("sysInfo", "sysInfo", "sysInfo", "exit");

        Assert.Equal(3, Count(output, "Software version: 2.0\nHardware version: 1.0\n"));
        Assert.Equal(1, Count(output, "Это все те, кто работает над проектом OBVIREX"));
        Assert.True(output.IndexOf("Это все те") > output.LastIndexOf("Software version"));
    }

    [Fact]
    public void WinDeskStartMarksConfigOrFailsOnShortConfig()
    {
        var config = Path.Combine(home, "OBVIREX/C:/Windows/STASStartConfig.txt");

        var output = Run("winDeskStart", "exit");
        Assert.Contains("OBVIREXInitialiser.exe", output);
        // A successful start sets the third line of the config file to FALSE.
        Assert.Equal("FALSE", File.ReadAllLines(config)[2]);

        // With only two lines there is no third line to set, and the start fails.
        File.WriteAllLines(config, new[] { "one", "two" });
        output = Run("winDeskStart", "exit");
        Assert.Contains("FAIL!", output);
        Assert.DoesNotContain("OBVIREXInitialiser.exe", output);
    }

    [Fact]
    public void STASBootOptionsResetsModesAndStartsSPS()
    {
        // STASBootOptions ends the console by itself.
        var output = Run("STASBootOptions");

        Assert.Contains("SPS.exe STASBootMode", output);
        Assert.Equal("None", Registry("OBVIREX_SYSTEM_DATA/OBVIREX_Dyn_Data/SPS_Data", "Booting mode"));
        Assert.Equal("None", Registry("OBVIREX_SYSTEM_DATA/OBVIREX_Dyn_Data/SPS_Data", "Reloading mode"));
    }

    [Fact]
    public void WinCMDStartsCmd()
    {
        var output = Run("WinCMD", "exit");

        Assert.Contains("cmd.exe", output);
        Assert.Contains("Done...", output);
    }

    [Fact]
    public void RedactFileStartsNotepadOrFails()
    {
        var file = Path.Combine(home, "note.txt");
        File.WriteAllText(file, "text");

        var output = Run("redactFile", file, "redactFile", file + ".missing", "exit");

        Assert.Contains("notepad.exe " + file, output);
        Assert.Contains("FAIL!", output);
        Assert.Contains($"Cannot open file {file}.missing for redacting!", output);
        Assert.Equal(1, Count(output, "SPS.exe -dbm"));
    }

    [Fact]
    public void ComDetectStartsHostOnlyInDebuggerMode()
    {
        // This run starts with a fresh HOME. Its STASBootOptions then sets the boot modes to None
        // for the next run.
        var output = Run("comDetect", "STASBootOptions");
        Assert.Contains("LANLETIXSerialPortHost.exe /acd", output);

        output = Run("comDetect", "exit");
        // Under the modes left by the first run, comDetect refuses to start.
        Assert.Contains("Перед запуском COM Detector запустите систему в режиме отладки!", output);
        Assert.DoesNotContain("LANLETIXSerialPortHost.exe", output);
    }
}
