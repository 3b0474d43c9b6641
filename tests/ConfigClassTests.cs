using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Melvavio.SlpVisitor;
using Xunit;

/// <summary>
/// ConfigClass works relative to the working folder and sets the thread's cultures, so every test
/// gets a fresh temporary working folder and the cultures are put back afterwards. They stay in
/// this one class so that xunit never runs two of them at once.
/// </summary>
public class ConfigClassTests : IDisposable
{
    readonly string oldDir = Directory.GetCurrentDirectory();
    readonly CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
    readonly CultureInfo oldUiCulture = Thread.CurrentThread.CurrentUICulture;
    readonly string dir = Path.Combine(Path.GetTempPath(), "SlpVisitorTests-" + Path.GetRandomFileName());

    public ConfigClassTests()
    {
        Directory.CreateDirectory(dir);
        Directory.SetCurrentDirectory(dir);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(oldDir);
        Thread.CurrentThread.CurrentCulture = oldCulture;
        Thread.CurrentThread.CurrentUICulture = oldUiCulture;
        Directory.Delete(dir, true);
    }

    [Fact]
    public void FirstStartMakesDataFolderAndDefaultConfig()
    {
        IConfigInterface config = new ConfigClass();

        Assert.True(Directory.Exists(config.getDataPath()));
        Assert.True(File.Exists(config.getDataPath() + "SlpVisitor.config"));
        Assert.Equal("", config.getPrinterName());
    }

    [Fact]
    public void SavedPrinterNameIsReadBackAtNextStart()
    {
        IConfigInterface config = new ConfigClass();
        config.setPrinterName("Label printer");
        config.saveConfig();

        Assert.Equal("Label printer", ((IConfigInterface)new ConfigClass()).getPrinterName());
    }

    [Theory]
    [InlineData("de", "Vorlage")]
    [InlineData("fr", "Modèle")]
    public void LanguageOfTheConfigChoosesTheTexts(string language, string templateHeader)
    {
        Directory.CreateDirectory("Data");
        File.WriteAllText("Data\\SlpVisitor.config",
            "<SlpVisitorConfig><PrinterName /><Language>" + language + "</Language></SlpVisitorConfig>");

        IConfigInterface config = new ConfigClass();

        Assert.Equal(templateHeader, config.getText("TabHeaderTemplate"));
    }

    [Fact]
    public void UnknownTextKeyComesBackAsItself()
    {
        IConfigInterface config = new ConfigClass();

        Assert.Equal("NoSuchText", config.getText("NoSuchText"));
    }
}
