using System;
using System.Threading;
using AlvaLin;
using ValriNo;

/// <summary>
/// Example.exe PAGE_URL [PROXY] [DETECT_MODE]: prints the page's links, then probes them with
/// Detector (FMHttpRequest unless a mode is named).
/// </summary>
public static class Example
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Example.exe PAGE_URL [PROXY] [FMHttpRequest|FFMpeg|Auto|DontDetect]");
            return 2;
        }
        DetectMode mode = DetectMode.FMHttpRequest;
        GlobalSettings.GlobalInfo settings = new GlobalSettings.GlobalInfo();
        // Every argument after the URL that parses as a DetectMode sets the mode, and any other
        // becomes the proxy, so the last of each wins. Enum.TryParse also accepts numbers, so "1"
        // selects FFMpeg.
        for (int i = 1; i < args.Length; i++)
        {
            DetectMode named;
            if (Enum.TryParse(args[i], out named))
                mode = named;
            else
                settings.m_proxy = args[i];
        }
        GlobalSettings.GlobalSettings.Init(settings);

        HtmlParser parser = new HtmlParser(args[0]);
        parser.Open();
        while (!parser.isCompleted)
            Thread.Sleep(100);
        Console.WriteLine("Error: " + parser.Error);
        Console.WriteLine("Site: " + parser.CurrentSite);
        AbstractInfo info = parser.MediaInfo;
        if (info == null)
            return 1;
        Console.WriteLine("Title: " + info.m_title);

        SingleVideoInfo video = info as SingleVideoInfo;
        if (video == null)
        {
            // Any result that is not a SingleVideoInfo is cast to ListVideoInfo, so another
            // subtype throws InvalidCastException. List entries are printed but never probed.
            foreach (SingleVideoInfo item in ((ListVideoInfo)info).m_videoInfo)
                foreach (QualityInfo link in item.VideoLink)
                    Console.WriteLine("Link: " + link.m_url);
            return 0;
        }
        foreach (QualityInfo link in video.VideoLink)
            Console.WriteLine("Link: " + link.m_url);

        Detector detector = new Detector();
        detector.Open(video, mode);
        while (!detector.isCompleted)
            Thread.Sleep(100);
        // Dead links were removed by the detector, so only links that answered are printed here.
        foreach (QualityInfo link in video.VideoLink)
        {
            Console.WriteLine("{0}: {1} {2}, {3} bytes, {4}x{5}, {6}/{7}", link.m_url, link.m_protocol, link.m_formatType,
                link.m_size, link.m_video.Width, link.m_video.Height, link.m_video.CodecID, link.m_audio.CodecID);
        }
        Console.WriteLine("Duration: " + video.m_duration);
        return 0;
    }
}
