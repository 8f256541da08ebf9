/*
 * Drives the sound manager, buttons and sprite animation components on the engine's frame clock,
 * advancing it with Engine.Tick and checking state after each step. Each test builds its own
 * GameObjects and destroys them at the end. The "Engine" collection keeps xUnit from running these
 * tests in parallel with others on the same shared clock.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Framework
{
    [Collection("Engine")]
    public class AudioAndButtonTests
    {
        /// <summary>
        /// Every clip gets volume 0.8; only clips built with loop true keep playing past their
        /// length.
        /// </summary>
        private static CustomAudioClip Clip(string name, float length, bool loop = false) =>
            new CustomAudioClip { name = name, clip = AudioClip.Create(name, length), volume = 0.8f, loop = loop };

        [Fact]
        public void SoundManagerPlaysByNameAndKeepsItsSoundtrackAndItsVolume()
        {
            SoundManager sound = new GameObject("sound").AddComponent<SoundManager>();
            sound.SetLibrary(new[] { Clip("coin", 0.5f), Clip("reels", 1f, true) });

            var coin = sound.PlaySingle("coin");
            var reels = sound.PlayTimeline("reels", EAudioType.SFX);
            Assert.True(coin.IsPlaying && reels.IsPlaying);
            Assert.Null(sound.PlaySingle("missing"));
            // Two seconds outlast the 0.5-second coin but not the looping reels.
            Engine.Tick(2f);
            Assert.False(coin.IsPlaying);
            Assert.True(reels.IsPlaying);
            // Playing "coin" again hands back the same source the first play used, now that it has
            // finished.
            Assert.Same(coin, sound.PlaySingle("coin"));
            sound.StopSource(reels);
            Assert.False(reels.IsPlaying);
            // Stopping a null source is allowed and changes nothing.
            sound.StopSource(null);

            CustomAudioClip music = Clip("music", 30f, true);
            sound.PlayTrack(music);
            // Moves the track volume to 0.5 over one second: at 0.5 seconds it reads 0.75, the
            // midpoint of a linear move from 1, and by 1.1 seconds it has settled at 0.5.
            sound.SetTrackVolume(0.5f, 1f);
            Engine.Tick(0.5f);
            Assert.Equal(0.75f, sound.TrackVolume, 4);
            Engine.Tick(0.6f);
            Assert.Equal(0.5f, sound.TrackVolume, 4);
            Assert.Same(music, sound.CurrentTrack);

            // Each PlayNext starts the next clip as the manager's current track; once both have
            // been played it returns false.
            var sequence = new SoundManager.TrackSequencePlayer(new[] { Clip("lvl1", 9f), Clip("lvl2", 9f) });
            Assert.True(sequence.PlayNext());
            Assert.True(sequence.PlayNext());
            Assert.Equal("lvl2", sound.CurrentTrack.name);
            Assert.False(sequence.PlayNext());
            sound.StopTrack();
            Assert.Null(sound.CurrentTrack);
            Object.Destroy(sound.gameObject);
        }

        [Fact]
        public void ButtonsClickOnlyWhenEnabledAndASlaveClicksForItsMaster()
        {
            GenericButton master = new GameObject("skip").AddComponent<GenericButton>();
            ImageButton slave = new GameObject("deck skip").AddComponent<ImageButton>();
            var clicks = new List<string>();
            master.onClick.AddListener(() => clicks.Add("click"));
            master.onClickEvent += button => clicks.Add(button.name);

            // Only the first simulated click counts, since a disabled or non-interactable button
            // ignores clicks; each click fires both the UnityEvent listener and onClickEvent, the
            // latter logging the button's name.
            master.DoSimulateClick();
            master.Disabled = true;
            master.DoSimulateClick();
            master.Disabled = false;
            master.Interactable = false;
            master.DoSimulateClick();
            Assert.Equal(new[] { "click", "skip" }, clicks);

            // In slave mode the slave's Interactable follows the master's, and clicking the slave
            // runs the master's listeners.
            slave.SetSlaveMode(master);
            Assert.False(slave.Interactable);
            master.Interactable = true;
            Assert.True(slave.Interactable);
            slave.DoSimulateClick();
            Assert.Equal(new[] { "click", "skip", "click", "skip" }, clicks);
            Object.Destroy(master.gameObject);
            Object.Destroy(slave.gameObject);
        }

        [Fact]
        public void SpriteAnimationPlaysItsFramesLoopsAndEnds()
        {
            GameObject symbol = new GameObject("symbol");
            SpriteRenderer renderer = symbol.AddComponent<SpriteRenderer>();
            SpriteAnimationController controller = symbol.AddComponent<SpriteAnimationController>();
            Sprite[] frames = { new Sprite { name = "0" }, new Sprite { name = "1" }, new Sprite { name = "2" }, new Sprite { name = "3" } };
            // Four frames at 4 frames per second make one pass last a second, so after half a
            // second the sprite is frame 2.
            var animation = new ObjectAnimationsDefinition<Sprite, string>.AnimationDefinition { ID = "trigger", FrameRate = 4f, Frames = new List<Sprite>(frames) };
            var wild = new ObjectAnimationsDefinition<Sprite, string> { ID = "WILD", Animations = { animation } };
            controller.Library = ScriptableObject.CreateInstance<SpriteAnimationLibrary>();
            controller.Library.Objects.Add(wild);
            var trigger = new IDDescriptor("trigger");

            Assert.Same(wild, controller.Library.GetObjects(Animator.StringToHash("WILD"))[0]);
            var runs = new List<int>();
            bool ended = false;
            controller.Play(trigger.idHash, Animator.StringToHash("WILD"), 1f, false, 1, null, null, () => ended = true, null, update => runs.Add(update.Item3));
            Assert.Same(frames[0], renderer.sprite);
            Engine.Tick(0.5f);
            Assert.Same(frames[2], renderer.sprite);
            Engine.Tick(0.5f);
            Engine.Tick(1f);
            // By two seconds the end callback has run; the update callback was called five times,
            // its third item going from 0 to 1.
            Assert.True(ended);
            Assert.Equal(new[] { 0, 0, 0, 1, 1 }, runs);

            // While not externally controlled, SetNormalizedTime leaves the last frame shown; with
            // externalControlled set, the same call moves to frame 0.
            controller.SetNormalizedTime(0f);
            Assert.Same(frames[3], renderer.sprite);
            controller.externalControlled = true;
            controller.SetNormalizedTime(0f);
            Assert.Same(frames[0], renderer.sprite);
            Object.Destroy(symbol);
        }
    }
}
