/*
 * Checks the audio service's channel limit: two plays, one delayed and one scheduled sound take
 * all four channels, a fifth play returns null, and 30 steps later a channel is free for it again.
 */
using Cynevik;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
	public class AudioTests
	{
		[Fact]
		public void FourChannelsTakeFourSoundsAndDropTheFifthUntilOneEnds()
		{
			Engine.Reset();
			var audio = Services.audio;
			var catalog = audio.catalog;
			Assert.NotNull(audio.Play(catalog.menuBack));
			Assert.NotNull(audio.Play(catalog.chopperFly));
			Assert.NotNull(audio.PlayDelayed(catalog.chopperFly, 1, 1, false));
			Assert.NotNull(audio.PlayScheduled(catalog.chopperFly, Time.unscaledTime + 1, 1));
			Assert.Null(audio.Play(catalog.dogExtend));
			Assert.Equal(0, audio.FreeChannelsCount);
			Frames(30);
			Assert.Equal(1, audio.FreeChannelsCount);
			Assert.Same(catalog.dogExtend, audio.Play(catalog.dogExtend).clip);
		}
	}
}
