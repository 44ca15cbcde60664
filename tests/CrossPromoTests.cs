/*
 * Serves a cross-promo config and 31 small image files from a folder, then checks that
 * CanvasCrossPromo downloads the images and keeps them under persistentDataPath. The tests also
 * check that it fills its canvas, opens store links only after the parent gate, and restarts the
 * fetch when an image fails. WritePromo builds the config keys from Slot, so the slot names decide
 * which image lands in which canvas field.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CrossPromoTests : SceneTest
{
    /// <summary>
    /// The served folder's images, one file per image number.
    /// </summary>
    string Images => Path.Combine(dir, "img");

    /// <summary>
    /// Maps an image number to its key suffix: 1–7 are fixed slots, even numbers from 8 are GameBg,
    /// and odd ones are app + (n − 5) / 2. For example, 9 gives app2 and 31 gives app13, so the odd
    /// images 9 to 31 fill the twelve icons.
    /// </summary>
    static string Slot(int n) => n switch
    {
        1 => "Background", 2 => "Header", 3 => "CloseButton", 4 => "app1", 5 => "DownloadButton", 6 => "MidBanner", 7 => "MidTitle",
        _ => n % 2 == 0 ? "GameBg" : "app" + (n - 5) / 2
    };

    // A config of 31 images, each a PNG header of its own size; image 1 may bear a name that leaves the folder
    void WritePromo(string firstName = "name1")
    {
        Directory.CreateDirectory(Images);
        var items = Enumerable.Range(1, 31).Select(n => "\"image" + n + Slot(n) + "\":\"" + (n == 1 ? firstName : "name" + n) + "\",\"image" + n
            + "DownloadURL\":\"" + new Uri(Path.Combine(Images, n + ".png")).AbsoluteUri + "\",\"image" + n + "LinkURLGplay\":\"https://play.example/app" + n + "\"");
        // Version 5 under the kidslearning AppID that GameScene sets.
        File.WriteAllText(Path.Combine(dir, "crosspromo.json"), "{\"lastNetworkUpdate\":\"5\",\"kidslearning\":{" + string.Join(",", items) + "}}");
        for (int n = 1; n <= 31; n++)
        {
            var png = new byte[24];
            // The two bytes set to n make every file's contents different, so a kept copy can be
            // matched to the image it came from.
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)n, 0, 0, 0, (byte)n }.CopyTo(png, 0);
            File.WriteAllBytes(Path.Combine(Images, n + ".png"), png);
        }
    }

    [Fact]
    public void TheCanvasGetsItsImagesShowsThemAndOpensALinkAfterTheGate()
    {
        WritePromo();
        Build();
        EngineHost.Frame();
        Assert.False(Active("CrossPromoCanvas") || Active("CrossPromoButton"));
        Run(() => scene.crossPromo.IsReady && Active("CrossPromoButton"));
        Assert.True(scene.crossPromo.IsReady);
        Assert.Equal("5", PlayerPrefs.GetString("jsonversion"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "crosspromo.json")));
        // A kept image is named AppID_name_vVersion, so image 9 becomes kidslearning_name9_v5.png
        // and must hold the same bytes as 9.png.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Images, "9.png")), File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "kidslearning_name9_v5.png")));

        scene.crossPromo.startShowing();
        EngineHost.Frame();
        Assert.True(Active("CrossPromoCanvas"));
        var c = scene.crossPromo;
        Assert.All(new[] { c.Background, c.Header, c.closebtn, c.MainHeadline, c.MainDownLoadBtn, c.WhiteLine, c.WhiteLineText }.Concat(c.Iconbg).Concat(c.Icon),
            image => Assert.NotNull(image.sprite));
        // Icon i shows image 9 + 2i, so the names run name9, name11, … name31.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => "name" + (9 + 2 * i)), c.IconName.Select(name => name.text));

        // Pressing a link first asks for the parent gate; only after PassGate does the URL open.
        c.pressBtnLink(9);
        Assert.False(Logged("OpenURL"));
        PassGate();
        Assert.Equal("OpenURL https://play.example/app9", LastLog("OpenURL"));
        c.OnDestroyClose();
        Assert.False(Active("CrossPromoCanvas"));
    }

    [Fact]
    public void ALaterStartReadsTheKeptImagesAndKeepsNoneOutsideItsFolder()
    {
        // The first image's name climbs out of the kept-images folder through the kidslearning_
        // directory made just below, and no such file may appear anywhere in the served folder.
        WritePromo("/../../escaped");
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "kidslearning_"));
        Build();
        Run(() => scene.crossPromo.IsReady && Active("CrossPromoButton"));
        Assert.Empty(Directory.GetFiles(dir, "*escaped*", SearchOption.AllDirectories));

        EngineHost.Clear();
        // Only image 1 remains to be fetched; the other thirty must come from the kept copies.
        for (int n = 2; n <= 31; n++) File.Delete(Path.Combine(Images, n + ".png"));
        Build();
        Run(() => scene.crossPromo.IsReady && Active("CrossPromoButton"));
    }

    [Fact]
    public void AFailedImageStartsTheFetchOver()
    {
        WritePromo();
        string image = Path.Combine(Images, "7.png");
        // Image 7 is missing at first, so its download fails and the whole fetch starts over,
        // logging 7.png again.
        File.Move(image, image + ".later");
        Build();
        Run(() => EngineHost.log.Count(line => line.Contains("7.png")) > 1);
        Assert.False(scene.crossPromo.IsReady);
        File.Move(image + ".later", image);
        Run(() => scene.crossPromo.IsReady && Active("CrossPromoButton"));

        // an image that stays missing starts the fetch over three times, then no more
        EngineHost.Clear();
        File.Delete(image);
        File.Delete(Path.Combine(Application.persistentDataPath, "kidslearning_name7_v5.png"));
        Build();
        // One first try plus three restarts gives four 7.png lines before the fetch gives up.
        Settle();
        Assert.Equal(4, EngineHost.log.Count(line => line.Contains("7.png")));
    }
}
