// Writes the add-in's binary .resources files from its .resx tables (texts and layout), adding the images the code loads:
// ComboDown (the drop-down arrow of the transfer list) and FormSetup's tab image list (users, connections).
// Run: mcs -r:System.Drawing -r:System.Windows.Forms MakeResources.cs && mono MakeResources.exe ../src
using System;
using System.Collections;
using System.Reflection;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

class MakeResources
{
    static void Entries(ResourceWriter writer, string resx)
    {
        using (ResXResourceReader reader = new ResXResourceReader(resx))
            foreach (DictionaryEntry entry in reader)
                writer.AddResource((string)entry.Key, entry.Value);
    }

    static Bitmap Image(Action<Graphics> draw)
    {
        Bitmap bitmap = new Bitmap(16, 16);
        using (Graphics g = Graphics.FromImage(bitmap))
            draw(g);
        return bitmap;
    }

    static void Main(string[] args)
    {
        string src = args[0];
        using (ResourceWriter writer = new ResourceWriter(src + "/Properties/Resources.resources"))
        {
            Entries(writer, src + "/Properties/Resources.resx");
            writer.AddResource("ComboDown", Image(g => g.FillPolygon(Brushes.Black, new[] { new Point(4, 6), new Point(12, 6), new Point(8, 11) })));
        }
        using (ResourceWriter writer = new ResourceWriter(src + "/FormSetup.resources"))
        {
            Entries(writer, src + "/FormSetup.resx");
            ImageList images = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            images.Images.Add(Image(g => { g.FillEllipse(Brushes.SteelBlue, 4, 1, 8, 7); g.FillEllipse(Brushes.SteelBlue, 1, 8, 14, 10); }));
            images.Images.Add(Image(g => { g.FillRectangle(Brushes.DarkGreen, 1, 3, 5, 10); g.FillRectangle(Brushes.DarkGreen, 10, 3, 5, 10); g.DrawLine(Pens.Black, 6, 8, 10, 8); }));
            ImageListStreamer stream = images.ImageStream;
            // Mono's streamer takes the image size and images it writes from fields that only reading sets.
            typeof(ImageListStreamer).GetField("image_size", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stream, images.ImageSize);
            Image[] list = new Image[images.Images.Count];
            for (int i = 0; i < list.Length; i++)
                list[i] = images.Images[i];
            typeof(ImageListStreamer).GetField("images", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stream, list);
            writer.AddResource("imageList.ImageStream", stream);
        }
    }
}
