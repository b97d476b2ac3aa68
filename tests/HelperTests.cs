using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using simpleViewer;
using Xunit;

public class DllProxyTests
{
    [Fact]
    public void answersFilepathPaneldimensionsAndQuit()
    {
        string path = Helpers.sampleDxf();
        using (NamedPipeServerStream pipe = new NamedPipeServerStream("__dll_proxy_pipe"))
        {
            Process proxy = Helpers.start("dllProxy.exe", "dxfreader.dll");

            Assert.Equal(" datacreated", Helpers.request(pipe, "filepath " + path + ",0,0,800,600"));
            // Extents 0..55 fitted into 800x600: scale 599 / 55, the leftmost point on column 0
            // and the lowest on row 599 of Draw's flipped rows.
            string records = "Line,0,0,10,0,Line,10,10,10,0,Line,20,20,30,30,Circle,50,50,5,Arc,0,90,2.5,40,10,Bezier,0,40,5,45,10,35,15,40,";
            Assert.Equal("15 10.89090909,0,1 " + records.Length + " " + records, new MMF().readMMFString());

            Assert.Equal(" datacreated", Helpers.request(pipe, "paneldimensions 0,0,400,300"));
            Assert.Equal("15 5.436363636,0,1", new MMF().readMMFString());

            Assert.Equal(" quitting", Helpers.request(pipe, "quit"));
            Assert.True(proxy.WaitForExit(10000));
        }
    }
}

public class SortTests
{
    static string sort(string records)
    {
        new MMF().writeMMF(new StringBuilder(records.Length + " " + records));
        Helpers.call(Helpers.sorter, "sortEntities", records.Length);
        return new MMF().readMMFString();
    }

    [Fact]
    public void sortsOnceThenQuits()
    {
        using (NamedPipeServerStream pipe = new NamedPipeServerStream("__vector_sort_pipe"))
        {
            string records = "Line,0,0,10.5,0,Line,20,0,10.5,0,Polyline,5,5,6,6,7,5,";
            new MMF().writeMMF(new StringBuilder(records.Length + " " + records));
            // Under a culture that writes 10,5: the numbers still come and go with a point.
            Process sorter = Helpers.start("sortvectorentities.exe", "", "de_DE.UTF-8");
            Assert.Equal(" datacreated", Helpers.request(pipe, "sort " + records.Length));
            Assert.True(sorter.WaitForExit(10000));
            Assert.Equal("47 Polyline,0,0,10.5,0,20,0,Polyline,5,5,6,6,7,5,", new MMF().readMMFString());

            sorter = Helpers.start("sortvectorentities.exe", "");
            Assert.Equal(" quitting", Helpers.request(pipe, "quit"));
            Assert.True(sorter.WaitForExit(10000));
        }
    }

    [Fact]
    public void everyLineRecordIsTaken()
    {
        string[] tokens = "Line,0,0,1,0,Line,1,0,1,1,Line,1,1,0,1,Line,0,1,0,0".Split(',');
        string[] chained = (string[])Helpers.call(Helpers.sorter, "sortLines", (object)tokens);
        Assert.Equal("Polyline,0,0,1,0,1,0,1,1,1,1,0,1,0,1,0,0", string.Join(",", chained));
    }

    [Fact]
    public void repeatedPointsGoAsWholePoints()
    {
        string[] simplified = (string[])Helpers.call(Helpers.sorter, "simplifyPolylines", (object)"Polyline,0,0,10,0,10,0,10,10".Split(','));
        Assert.Equal("Polyline,0,0,10,0,10,10", string.Join(",", simplified));
    }

    [Fact]
    public void aSingleLineIsKept()
    {
        string[] simplified = (string[])Helpers.call(Helpers.sorter, "simplifyPolylines", (object)"Polyline,3,3,4,4".Split(','));
        Assert.Equal("Polyline,3,3,4,4", string.Join(",", simplified));
    }

    [Fact]
    public void readsTheWholeFrameWhateverItsLengthPrefix()
    {
        // 32 bytes follow BinaryWriter's prefix, so the prefix byte reads as a space.
        Assert.Equal("24 Polyline,0,0,10,0,20,0,", sort("Line,10,0,20,0,Line,0,0,10,0,"));
        // No line at all: the polylines alone, joined where one starts at the other's end.
        Assert.Equal("26 Polyline,5,5,6,6,7,5,8,8,", sort("Polyline,5,5,6,6,7,5,Polyline,7,5,8,8,"));
    }

    [Fact]
    public void aPolylineOfOnePointAtTheEndGoes()
    {
        Assert.Equal("18 Polyline,0,0,1,1,", sort("Polyline,0,0,1,1,Polyline,5,5,"));
        // A line of no length is one point once its repeat goes.
        Assert.Equal("18 Polyline,0,0,1,1,", sort("Line,0,0,1,1,Line,5,5,5,5,"));
    }
}
