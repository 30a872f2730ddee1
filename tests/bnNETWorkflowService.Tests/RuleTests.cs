/*
 * Checks the rules beneath the jobs one at a time, on a container built as Program builds it. The
 * tests cover the obligatory and bounded settings and how export codes map to the component's
 * enums. They also cover what becomes of an export that can't be read, can't be reported, or meets
 * a component without the report method.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using bnNETWorkflowService.Helpers;
using bnNETWorkflowService.Settings;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum;
using Xunit;
using static bnNETWorkflowService.Tests.TestService;

namespace bnNETWorkflowService.Tests;

/// <summary>
/// The rules and error paths that the jobs rest on, beside what the jobs' tests cover.
/// </summary>
public class RuleTests
{
    [Fact]
    public void MissingDbOutputPathStopsTheStart()
    {
        SetConfig("DbOutputPath", null);
        // Autofac can wrap an error thrown while resolving, so the innermost message is checked.
        var e = Assert.ThrowsAny<Exception>(() => BuildContainer().Resolve<EDiSettings>());
        Assert.Contains("'DbOutputPath'", e.GetBaseException().Message);
    }

    [Fact]
    public void DbOutputPathKeepsItsOwnSeparator()
    {
        // A folder already ending in a separator gets no second one.
        string dir = NewFolder() + Path.DirectorySeparatorChar;
        SetConfig("DbOutputPath", dir);
        Assert.Equal(dir, BuildContainer().Resolve<EDiSettings>().DbOutputPath.Value);
    }

    [Theory]
    [InlineData("10", 30)]
    [InlineData("500", 300)]
    public void CareIntervalKeptWithinBounds(string configured, int expected)
    {
        NewFolder();
        // 10 is raised to 30 and 500 lowered to 300, the two ends of the allowed range.
        SetConfig("FileWatcherCareIntervalSeconds", configured);
        Assert.Equal(expected, BuildContainer().Resolve<EDiSettings>().FileWatcherCareIntervalSeconds.Value);
    }

    [Fact]
    public void EreignisMapsUnknownVorgangAndAnlagenart()
    {
        Assert.Equal(EnuVorgang.None, new Ereignis { Vorgang = "Angebot" }.GetVorgang());
        // "-1", and "7", which has no matching value, both give None; "0" and "1" give Rahmen and
        // Gruppe.
        Assert.Equal(new AnlagenArten?[] { AnlagenArten.None, AnlagenArten.Rahmen, AnlagenArten.Gruppe, AnlagenArten.None },
            new[] { "-1", "0", "1", "7" }.Select(code => new Ereignis { Anlagenart = code }.GetAnlagenArten()));
    }

    /// <summary>
    /// Text that is not XML and an event with nothing but its ID both count as unreadable.
    /// </summary>
    [Theory]
    [InlineData("not xml")]
    [InlineData("<Ereignisse><Ereignis><ID>1</ID></Ereignis></Ereignisse>")]
    public async Task UnreadableFileReplacesOlderErr(string content)
    {
        string file = Path.Combine(NewFolder(), "export.xml");
        // An older .err shows that it is replaced by the new content.
        File.WriteAllText(file + ".err", "older");
        File.WriteAllText(file, content);
        await BuildContainer().Resolve<AktivitaetenCreator>().EreignisAktivitaetenAusXmlErzeugenAsync(file);
        Assert.False(File.Exists(file));
        Assert.Equal(content, File.ReadAllText(file + ".err"));
    }

    [Fact]
    public async Task FileWithFailedReportStays()
    {
        string file = WriteXml(Path.Combine(NewFolder(), "export.xml"), Guid.NewGuid().ToString("N"));
        // A folder in place of the component's record makes its every report fail.
        File.Delete(TestService.Record);
        Directory.CreateDirectory(TestService.Record);
        try
        {
            await BuildContainer().Resolve<AktivitaetenCreator>().EreignisAktivitaetenAusXmlErzeugenAsync(file);
        }
        finally
        {
            // Removed again so later tests can report.
            Directory.Delete(TestService.Record);
        }
        // A failed report leaves the export in place and writes no .err.
        Assert.True(File.Exists(file));
        Assert.False(File.Exists(file + ".err"));
    }

    [Fact]
    public async Task FileStaysWhenTheComponentLacksTheReport()
    {
        string file = WriteXml(Path.Combine(NewFolder(), "export.xml"), Guid.NewGuid().ToString("N"));
        string wrappers = Directory.CreateTempSubdirectory().FullName;
        // The tests' own assembly holds a component whose EreignisMelden takes only the params;
        // copied in under the component's file name, it is loaded instead.
        File.Copy(typeof(RuleTests).Assembly.Location, Path.Combine(wrappers, "bnNETWFlowEreignis.dll"));
        SetConfig("WrapperPath", wrappers);
        try
        {
            await BuildContainer().Resolve<AktivitaetenCreator>().EreignisAktivitaetenAusXmlErzeugenAsync(file);
        }
        finally
        {
            // Reset so later containers load the component from the program's folder again.
            SetConfig("WrapperPath", null);
        }
        Assert.True(File.Exists(file));
        Assert.False(Logged("Ereignis aus Xml erzeugt"));
    }
}
