/*
 * Builds the scripted steps of a three-part campaign as InstructionStep objects: on-screen text,
 * two numbers, up to two callbacks, an optional image path with a speaker label, and a closing
 * flag. Each callback receives the step and a CampaignLogicProvider, which is how a step reaches
 * the camera, the player bases, the target node, the sound manager and the win and loss flags. The
 * class keeps no instance state. Its only shared data is a static list of names, from which
 * RandomUscParticipant picks one. Every step comes from a virtual getter, so a subclass can
 * replace one step and leave the rest as they are.
 */
namespace Hackwork.GameObjects
{
    using global::Hackwork.Screens;
    using Microsoft.Xna.Framework;
    using System;

    /// <summary>
    /// The class has no instance fields, so a serialized instance carries no data; the static name
    /// array is not part of serialized state.
    /// </summary>
    [Serializable]
    internal class CampaignInstructions
    {
        /// <summary>
        /// Holds 31 names, so a valid index runs from 0 to 30; RandomUscParticipant reads the
        /// length at call time, so adding or removing entries needs no other change.
        /// </summary>
        private static string[] USCParticipants = new string[] { "Let It Flow", "Feedivore", "ShowMyFaves", "PYEnglish", "Discvur", "Notetasks Manager", "Virtuam", "Toddler Erase", "Houston", "Reddit App", "Simple Game Counter", "Manga Reader", "LiberEdit", "GWOffice", "Quickly GTK", "Up2Date", "Download Monitor", "Dark Secret Software", "Lendit", "Cuckoo", "Aplomb", "OrthCal", "Tympanus Media Player", "RedThat", "LockBox", "Tastebook", "Format Junkie", "Webbar", "SaltyNote", "UTrails", "NitroShare" };

        /// <summary>
        /// Returns one name from USCParticipants chosen uniformly at random, and can return the
        /// same name on consecutive calls.
        /// </summary>
        public static string RandomUscParticipant()
        {
            // A new Random is created on every call rather than kept in a field.
            Random random = new Random();
            // Next's upper bound is exclusive, so with 31 entries the index falls between 0 and 30
            // and never runs past the end of the array.
            return USCParticipants[random.Next(0, USCParticipants.Length)];
        }

        /// <summary>
        /// Like every property here, the getter builds a new InstructionStep with new delegates on
        /// each read, so callers never share one step object.
        /// </summary>
        public virtual InstructionStep PlayerWon
        {
            get
            {
                // Unlike the narrated steps, this one has empty text and 0 instead of 20 as its
                // second argument; PlayerLost uses the same shape.
                return new InstructionStep("", 0f, 10000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // The step only sets the flag on the provider and reads nothing else, so
                    // acting on a win is left to whatever checks IsGoalAchieved.
                    p.IsGoalAchieved = true;
                }), null, null, null, null, true);
            }
        }

        public virtual InstructionStep PlayerLost
        {
            get
            {
                // Mirrors PlayerWon exactly except for the flag it sets; setting HasPlayerLost
                // does not clear IsGoalAchieved.
                return new InstructionStep("", 0f, 10000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.HasPlayerLost = true;
                }), null, null, null, null, true);
            }
        }

        /// <summary>
        /// This is one of the steps that supplies both callbacks; in each of them the second
        /// callback calls FlyAroundNode and the first does one-off work such as zooming, jumping or
        /// playing a sound.
        /// </summary>
        public virtual InstructionStep Campaign1Intro1
        {
            get
            {
                return new InstructionStep("Welcome to the first Hackwork campaign! This is how the basic map looks like. In the center you can see your own computer. All the other machines represent the rest of the Internet In the first mission that you will be assigned shortly, you will learn the basics of the game.", 20f, 46000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // A negative amount is passed to Zoom; Campaign2Intro1 uses the same -30, and
                    // JumpToNode receives -30 in the third campaign.
                    p.GameScreen.Camera.Zoom(-30f);
                }), new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // PlayerBases must hold at least one entry when this runs, because index 0 is
                    // read without a check; every step in this class treats entry 0 as the
                    // player's base.
                    p.FlyAroundNode(p.GameScreen.PlayerBases[0]);
                }), null, null, null, true);
            }
        }

        /// <summary>
        /// This step and the other tutorial steps up to Campaign1Finished pass null for both
        /// callbacks, the unused argument and the image and speaker, so only the text and the third
        /// number differ between them.
        /// </summary>
        public virtual InstructionStep Campaingn1Intro2
        {
            get
            {
                // The "\n" escapes split the text into separate lines; Campaingn1Intro3 uses "\n
                // \n" to leave a near-empty line before its last sentence.
                return new InstructionStep("First of all: the controls. If you want to be a successful hacker, you have to know your tools. Press W, A, S and D to move your camera. And you can rotate your view with Q and E.\nYou can also move your mouse to an edge of the screen to move around. ", 20f, 50000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaingn1Intro3
        {
            get
            {
                return new InstructionStep("For zooming in and out, you can either use your scroll wheel, or use your arrow keys on the keyboard.\n \nNow go and explore a little! ", 20f, 40000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaingn1Intro4
        {
            get
            {
                return new InstructionStep("Now that you know how to control the camera, you can already start hacking! Click on your own base-node, then right-click on one of the nodes beside it. This will send all viruses that you have at your base to the other node. Note however, that smartphones and desktop computers are a lot easier to take than servers. So you might want to start with them first.", 20f, 55000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1NodeTaken
        {
            get
            {
                return new InstructionStep("Yes, just like that! Taking over nodes will give you new viruses that you can use to conquer even more of the internet. You can also send viruses between your own nodes in the same way. Now send your viruses back to your homebase.", 20f, 45000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaingn1Minimap
        {
            get
            {
                return new InstructionStep("Press 'M' for the Minimap. You can return from Minimap by scrolling or pressing 'H'. \n'H' takes you back to your Homebase. \nGive it a try, then take your next node.", 20f, 60000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1ScanReceived
        {
            get
            {
                return new InstructionStep("Wow, did you see that? Taking this node gave you a special ability: the Scan-Skill. Use it by clicking on the Scan-button in the status bar. Use the Scan-Skill on one of the border-nodes of the map to detect what's coming behind it and what you can expect when you take that node.", 20f, 60000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1Selection
        {
            get
            {
                return new InstructionStep("By the way: you can also specify how many viruses you want to send from one node to another by using the scroll wheel on the respective button in a node's tool tip. And you can select multiple nodes at once by either pressing shift while selecting or keeping the mouse button pressed while hovering over all these nodes.", 20f, 69000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1VirusBoosterReceived
        {
            get
            {
                return new InstructionStep("Another skill: The Virus-Booster. With this skill you can temporarily make your viruses ignore busy connections: You probably noticed that the cubicle-connection between nodes becomes red when you send viruses over them. This indicates a busy connection. This status will cool down over time, but if you need a quick boost, just use this skill.", 20f, 70000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1ZeroDayReceived
        {
            get
            {
                return new InstructionStep("Oh gosh! This is the rare zeroday exploit. You will only see one of those very rarely. But when you get it, it can turn around whole matches. Use this skill on an opponent node or a neutral node to immediately take it over. Your botnet ain't gonna build itself, eh?", 20f, 50000f, null, null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign1Finished
        {
            get
            {
                return new InstructionStep("Looks like you have learned the basics of the game. I guess it's time to take your first mission.", 20f, 15000f, null, null, null, null, null, true);
            }
        }

        /// <summary>
        /// Besides the final flag, this step also differs from the Campaign2 steps in the sound
        /// path, which ends in "1" and does not match the property name the way Campaign2Intro1's
        /// does.
        /// </summary>
        public virtual InstructionStep Campaign1Anonymous
        {
            get
            {
                // This is the only step here that passes false as the last argument.
                return new InstructionStep("We are Anonymous. We are Legion. We do not forgive. We do not forget. Expect us.\nWe have a mission for you, newbie. Head over to the second campaign to get your first assignment.", 20f, 45000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // Every PlaySound call in this class passes 0 for both float arguments, so
                    // only the asset path changes from step to step.
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign1Anonymous1", 0f, 0f);
                }), null, null, "Textures/anonymous", "Anonymous", false);
            }
        }

        public virtual InstructionStep Campaign2Intro1
        {
            get
            {
                // This step opens with the same sentence as Campaign1Anonymous and the same image
                // and speaker arguments, but it keeps the final flag true.
                return new InstructionStep("We are Anonymous. We are Legion. We do not forgive. We do not forget. Expect us.\nWe want you to join our legion. But first, you have to prove yourself.", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // The zoom runs before the sound starts, within the same callback.
                    p.GameScreen.Camera.Zoom(-30f);
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign2Intro1", 0f, 0f);
                }), null, null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign2Intro2
        {
            get
            {
                // Empty text: the step exists only to run its camera move, and its 20 and 4000
                // match the 20f and 4000.0 passed to FlyTo below.
                return new InstructionStep("", 20f, 4000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // Reads p.TargetNode.Position, so the provider's TargetNode must be assigned
                    // before this callback runs; Campaign2Intro3, Campaign2Outro1 and both
                    // Campaign3 steps with callbacks depend on it the same way.
                    p.GameScreen.Camera.FlyTo(p.TargetNode.Position, 4000.0, 20f);
                }), null, null, null, null, true);
            }
        }

        public virtual InstructionStep Campaign2Intro3
        {
            get
            {
                // The first callback only plays audio, and the second circles the target that
                // Campaign2Intro2 flew the camera to.
                return new InstructionStep("This will be your first real target. We've decided to submit an application to the Ubuntu App Showdown. Chances for winning are pretty bad. So it's your job to \"fine tune\" our votes and make us win.", 20f, 60000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign2Intro3", 0f, 0f);
                }), new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.FlyAroundNode(p.TargetNode);
                }), null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign2Intro4
        {
            get
            {
                return new InstructionStep("Now get ready to hack. Let's see if you can do that. We could really use that new bunch of machines...", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // Uses the same 4000.0 and 20f as the fly to the target in Campaign2Intro2,
                    // this time moving from the target back to PlayerBases[0].
                    p.GameScreen.Camera.FlyTo(p.GameScreen.PlayerBases[0].Position, 4000.0, 20f);
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign2Intro4", 0f, 0f);
                }), null, null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign2Intro5
        {
            get
            {
                // This step has only a sound callback and does not move the camera, so the view
                // stays where Campaign2Intro4 left it.
                return new InstructionStep("Oh well.. Security seems to be a lot better here than I expected. I don't expect you to beat that. But if you want to try it anyway, you need to gather a huge army and try to establish many connections to the target so you can attack with as many viruses as possible at the same time. Also, the Virus-Booster skill can be helpful here...", 20f, 60000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign2Intro5", 0f, 0f);
                }), null, null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign2Outro1
        {
            get
            {
                // Same callback pair as Campaign2Intro3: audio first, then FlyAroundNode on
                // TargetNode.
                return new InstructionStep("Good job, sir. Now we will surely win!", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign2Outro1", 0f, 0f);
                }), new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.FlyAroundNode(p.TargetNode);
                }), null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign3Intro1
        {
            get
            {
                // The {0} placeholder is not filled in this getter, so the text is returned with
                // the literal braces; no space follows the "!" before "There".
                return new InstructionStep("Looks like we were not the only ones who had that idea... The guys from {0} are trying the same strategy!There is only one option to rule them out: Hack their machines!", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // Unlike the Campaign2 steps, which fly with FlyTo, this moves straight to the
                    // target with JumpToNode and passes the same -30 used for zooming elsewhere.
                    p.JumpToNode(p.TargetNode, -30f);
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign3Intro1", 0f, 0f);
                }), new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.FlyAroundNode(p.TargetNode);
                }), null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign3Intro2
        {
            get
            {
                return new InstructionStep("We have to win that contest!", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    // Returns the camera to PlayerBases[0] with the same values as
                    // Campaign2Intro4, so the view ends at the player's base after the target
                    // shown in Campaign3Intro1.
                    p.GameScreen.Camera.FlyTo(p.GameScreen.PlayerBases[0].Position, 4000.0, 20f);
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign3Intro2", 0f, 0f);
                }), null, null, "Textures/anonymous", "Anonymous", true);
            }
        }

        public virtual InstructionStep Campaign3Outro1
        {
            get
            {
                // Repeats the callback pair of Campaign3Intro1 with a different sound path: a jump
                // to TargetNode, then FlyAroundNode on that node.
                return new InstructionStep("Excellent. Now the others have no chance and Hackwork will definitely win the contest...", 20f, 30000f, new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.JumpToNode(p.TargetNode, -30f);
                    p.Hackwork.SoundManager.PlaySound("SoundEffects/Campaign/Campaign3Outro1", 0f, 0f);
                }), new InstructionFunction(delegate (InstructionStep s, CampaignLogicProvider p) {
                    p.FlyAroundNode(p.TargetNode);
                }), null, "Textures/anonymous", "Anonymous", true);
            }
        }
    }
}
