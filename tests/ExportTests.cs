/*
 * Runs the texture export inside a temporary working directory and checks its files, pixels,
 * hidden objects and log lines.
 */
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;
using Xunit;

public class ExportTests
{
	[Fact]
	public void ExportWritesOnePngPerObjectInBackgroundColourAndHidesIt()
	{
		// The working directory and the log handler are restored in finally, even when the export
		// throws.
		var old = Directory.GetCurrentDirectory();
		var dir = Directory.CreateTempSubdirectory().FullName;
		var log = new List<string>();
		Application.LogCallback add = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += add;
		Directory.SetCurrentDirectory(dir);
		try
		{
			Program.BuildExport();
			// The export spreads over frames, so up to 60 frames of 1/30 s are stepped, stopping
			// at the first finished message.
			for (int i = 0; i < 60 && !log.Contains("finished export"); i++)
				Engine.Step(1 / 30f);
		}
		finally
		{
			Directory.SetCurrentDirectory(old);
			Application.logMessageReceived -= add;
		}
		Assert.Contains("finished export", log);
		Assert.Equal(3, Directory.GetFiles(dir).Length);
		var objects = Program.Find("Exporter").GetComponent<ExportTexture>().objects;
		for (int i = 0; i < 3; i++)
		{
			string n = new[] { "Machinegun", "Cannon", "Crossbow" }[i];
			var png = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(dir, n + ".png")), ColorComponents.RedGreenBlueAlpha);
			Assert.Equal((64, 48), (png.Width, png.Height));
			// The first pixel of each 64×48 file must be the opaque background colour 51, 102,
			// 204. Its log line names a one-based index and the object.
			Assert.Equal(new byte[] { 51, 102, 204, 255 }, png.Data[..4]);
			Assert.False(objects[i].gameObject.activeSelf);
			Assert.Contains("deal export with " + (i + 1) + ":" + n, log);
		}
		Directory.Delete(dir, true);
	}
}
