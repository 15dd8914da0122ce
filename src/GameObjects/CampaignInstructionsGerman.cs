/*
 * Provides the German-text versions of the campaign's instruction steps by overriding the
 * properties of CampaignInstructions, and each getter builds and returns a new InstructionStep on
 * every access. Each step receives its text, two numbers, two optional actions taking (s, p), a
 * null, an optional texture path and caption, and a closing flag. The actions reach into p to zoom
 * or move the camera, fly around or jump to nodes, play sounds or set the win and loss flags. The
 * German text and the numbers are the only things that vary for the many steps that carry no
 * actions.
 */
using System;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// No access modifier is given, so the class is internal to its assembly; instances can be
    /// serialized along with whatever holds them.
    /// </summary>
    [Serializable]
    class CampaignInstructionsGerman: CampaignInstructions
    {
        #region Properties

        /// <summary>
        /// Has empty text and passes 0 as its second number, where every other step in this file
        /// passes 20. Its first action marks the goal as achieved on p.
        /// </summary>
        public override InstructionStep PlayerWon
        {
            get { return new InstructionStep(String.Empty, 0f, 10000f,
                (s, p) => { p.IsGoalAchieved = true; }, null, null, null, null, true); }
        }

        /// <summary>
        /// Matches PlayerWon in every argument except the first action, which sets HasPlayerLost on
        /// p instead.
        /// </summary>
        public override InstructionStep PlayerLost
        {
            get { return new InstructionStep(String.Empty, 0f, 10000f,
                (s, p) => { p.HasPlayerLost = true; }, null, null, null, null, true); }
        }

        /// <summary>
        /// The first action zooms the camera by -30. The second circles the first entry of
        /// PlayerBases, so at least one player base must exist by then.
        /// </summary>
        public override InstructionStep Campaign1Intro1
        {
            get { return new InstructionStep("Willkommen bei deiner ersten Hackwork Kampagne! Hier siehst du den Grundriss des Spieles. "+
                "In der Mitte befindet sich dein eigener Computer. Alle anderen Systeme repräsentieren das Internet! In deiner ersten, "+
                "wahrscheinlich kurzen, Mission, lernst du die Grundzüge des Spiels.", 20f, 46000f,
                (s, p) => { p.GameScreen.Camera.Zoom(-30f); },
                (s, p) => { p.FlyAroundNode(p.GameScreen.PlayerBases[0]); }, null, null, null, true); }
        }

        /// <summary>
        /// The property name is spelled as it stands here because an override must match the base
        /// member exactly; renaming it here alone would not compile. Like most steps below, it
        /// passes only text and numbers, with both actions null.
        /// </summary>
        public override InstructionStep Campaingn1Intro2
        {
            get { return new InstructionStep("Zunächst: Die Steuerung! Wenn du ein erfolgreicher Hacker sein möchtest, solltest du deine "+
                "Werkzeuge kennen. Drücke W, A, S und D um die Kamera zu bewegen. Kameradrehung ist mit Q und E möglich.\n"+
                "Ebenso ist die Bewegung per Maus möglich! Dazu einfach an den Bildschirmrand fahren und sich so bewegen.", 20f, 50000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step whose third number, 40000, is the lowest among the steps that have no
        /// actions.
        /// </summary>
        public override InstructionStep Campaingn1Intro3
        {
            get { return new InstructionStep("Um hin oder weg zu zoomen, benutze das Mausrad oder einfach die Pfeiltasten deiner Tastatur! " +
                "\n\nErkunde nun etwas die Umgebung", 20f, 40000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step with no actions, texture or caption.
        /// </summary>
        public override InstructionStep Campaingn1Intro4
        {
            get { return new InstructionStep("Da du nun die Kamerasteuerung beherrschst, kannst du schon anfangen zu hacken. "+
                "Linksklick auf deinen Computer und anschließend Rechtsklick auf einen anderen. Nun werden alle Viren "+
                "von deinem Computer zu dem Zielcomputer gesendet! Tip: Smartphones und Laptops sind leichter einzunehmen "+
                "als Rechner und Server. Daher solltest du diese vielleicht zuerst angreifen.", 20f, 50000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step. The steps in this file do not decide which player event leads to it.
        /// </summary>
        public override InstructionStep Campaign1NodeTaken
        {
            get { return new InstructionStep("Genauso Junge!!! Beim Übernehmen eines Knotens erhälst du zusätzliche Viren, mit "+
                "denen du  das gesamte Internet erobern kannst. \nDu kannst auch Viren zwischen deinen eigenen Knoten hin und her "+
                "senden. Sende nun deine Viren zu deinem Ausgangsknoten zurück", 20f, 45000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// The text names the M and H keys. This step only shows the text and binds no keys itself.
        /// </summary>
        public override InstructionStep Campaingn1Minimap
        {
            get { return new InstructionStep("Tipp: Mit 'M' kommst du in den Minimap Modus den du entweder durchs Scrollen oder "+
                "durch 'H' wieder verlassen kannst. \n'H' bringt dich zurück zu deinem Startknoten. Probiere 'M' und 'H' aus und "+
                "erobere danach einen weiteren Knoten.", 20f, 55000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step with one of the larger third numbers, 60000.
        /// </summary>
        public override InstructionStep Campaign1ScanReceived
        {
            get { return new InstructionStep("Wow, hast du das gesehen? Beim Übernehmen dieses Knotens hast du eine Spezialfähigkeit "
                + "erworben: Die Scan-Fähigkeit. Du kannst ihn benutzen indem du auf den Button in der Statusleiste klickst. "+
                "Verwende die Scan-Fähigkeit um herauszufinden, welche Knoten hinter einem aktuell benachbartem liegen und welche "+
                "guten oder bösen Überraschungen dahinter warten, solltest du diesen einnehmen. ", 20f, 60000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// Its third number, 69000, is among the highest in the file, second only to
        /// Campaign1VirusBoosterReceived.
        /// </summary>
        public override InstructionStep Campaign1Selection
        {
            get { return new InstructionStep("Hinweis: Du kannst die Menge der zu sendenden Viren bestimmen, indem du den Schieber im "+
                "Hinweisfenster eines Knotens mittels Linksklick oder Mausrad benutzt. Du kannst auch mehrere Knoten auf einmal "+
                "auswählen, indem du entweder Shift gedrückt hälst oder du mit gedrücktem Linksklick über die jeweilige Knoten fährst..\n"+
                "Erobere weitere Knoten. Vielleicht findest du noch etwas.", 20f, 69000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step that passes the file's highest third number, 70000.
        /// </summary>
        public override InstructionStep Campaign1VirusBoosterReceived
        {
            get { return new InstructionStep("Eine weitere Fähigkeit: Der Virus-Booster. Mit dieser Fähigkeit können deine Viren die "+
                "hohe Auslastung einer Leitung ignorieren: Denn, wie du bestimmt schon bemerkt hast, werden die Kanten des Graphen "+
                "auf dem du dich bewegst mit der Zeit rot, wenn du Viren drüber sendest. Dies simuliert eine ausgelastete Leitung. "+
                "Das klingt zwar mit der Zeit wieder ab, aber mit dieser Fähigkeit kannst du deine Viren einen ordentlichen Schub verpassen", 20f, 70000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step with no texture or caption, unlike the Anonymous steps that follow.
        /// </summary>
        public override InstructionStep Campaign1ZeroDayReceived
        {
            get { return new InstructionStep("Oh Wahnsinn, das ist die ZeroDay Exploit Fähigkeit. Diese taucht leider sehr selten auf. "+
                "Aber wenn man sie einmal hat, kann das den Wendepunkt eines Spieles bedeuten. Nutze den ZeroDay Exploit an einem "+
                "benachbarten feindlichen Knoten und jener wird sofort erobert! Dein botnet baut sich schließlich nicht von alleine auf oder?", 20f, 50000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// A text-only step with a short text and a third number of 15000.
        /// </summary>
        public override InstructionStep Campaign1Finished
        {
            get { return new InstructionStep("Herzlichen Glückwunsch, du hast die Grundsteuerung erlernt. Es wird Zeit für deine erste Mission.", 20f, 15000f, null, null, null, null, null, true); }
        }

        /// <summary>
        /// The only step in this file that passes false as its final argument. It is also the first
        /// to pass the texture path and caption that the later Anonymous steps reuse. Its sound key
        /// is the step name with a trailing 1.
        /// </summary>
        public override InstructionStep Campaign1Anonymous
        {
            get { return new InstructionStep("Wir sind Anonymous. Wir sind viele. Wir vergeben nicht. Wir vergessen nicht. Erwartet uns.\n"+
                "Wir haben eine Mission für dich Grünschnabel. Starte die zweite Kampagne und erhalte deinen ersten Auftrag.", 20f, 45000f,
                (s, p) => { p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign1Anonymous1"); },
                null, null, "Textures/anonymous", "Anonymous", false); }
        }

        public override InstructionStep Campaign2Intro1
        {
            get { return new InstructionStep("Wir sind Anonymous. Wir sind viele. Wir vergeben nicht. Wir vergessen nicht. Erwartet uns.\n"+
                "Wir möchten dass du uns beitrittst. Doch zunächst musst du dich beweisen.", 20f, 30000f,
                (s, p) => { p.GameScreen.Camera.Zoom(-30f);
                            // Both calls run in one action, with the zoom first and then the
                            // sound. The zoom uses the same -30 as Campaign1Intro1.
                            p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign2Intro1"); },
                null, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign2Intro2
        {
            // Has empty text and only a camera flight to the target node. The 4000 and 20 passed
            // to FlyTo equal this step's own third and second arguments.
            get { return new InstructionStep(String.Empty, 20f, 4000f,
                (s, p) => { p.GameScreen.Camera.FlyTo(p.TargetNode.Position, 4000d, 20f); },
                null, null, null, null, true); }
        }

        public override InstructionStep Campaign2Intro3
        {
            // The escaped quotes become literal quote marks in the text. The first action plays
            // this step's sound and the second circles TargetNode, as Campaign1Intro1 does with
            // the first player base.
            get { return new InstructionStep("Das ist dein erstes richtiges Ziel. Wir haben uns entschieden beim Ubuntu App Showdown "+
                "mitzumachen. Die Chancen auf den Sieg stehen schlecht. Also ist es deine Aufgabe unsere Chancen bezüglich der Stimmen \"zu verbessern\" "+
                "und uns so zum sicheren Sieg zu verhelfen.", 20f, 60000f,
                (s, p) => { p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign2Intro3"); },
                (s, p) => { p.FlyAroundNode(p.TargetNode); }, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign2Intro4
        {
            get { return new InstructionStep("Nun mach dich sich bereit zum Hacken! Mal sehen was du so drauf hast. Wir könnten wirklich einige dieser scharfen Maschinen gebrauchen...", 20f, 20000f,
                (s, p) => { p.GameScreen.Camera.FlyTo(p.GameScreen.PlayerBases[0].Position, 4000, 20f);
                            p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign2Intro4"); }, null, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign2Intro5
        {
            // Its only action plays the sound named after the step, and it passes no second
            // action.
            get { return new InstructionStep("Mh interessant.. Die Sicherheitsstufe ist höher als erwartet. Ich glaub zwar nicht, dass du "+
                "das schaffst, aber wenn du . es trotzdem versuchen willst, musst du eine ansehnliche Armee aufstellen und versuchen so "+
                "viele Verbindungen zum Ziel wie möglich zu erobern. Somit kannst du mit vielen Viren von mehreren Seiten gleichzeitig "+
                "angreifen. Tip: Hierbei wäre die Virus-Booster Fähigkeit sehr nützlich.", 20f, 60000f,
                (s, p) => { p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign2Intro5"); }, null, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign2Outro1
        {
            // Uses the same pair of actions as Campaign2Intro3, playing this step's own sound and
            // circling TargetNode.
            get { return new InstructionStep("Gute Arbeit! Jetzt ist der Sieg unser", 20f, 10000f,
                (s, p) => { p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign2Outro1"); }, (s, p) =>
                { p.FlyAroundNode(p.TargetNode); }, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign3Intro1
        {
            // The text holds a composite-format placeholder, {0}, which nothing in this file fills
            // in.
            get { return new InstructionStep("Mh sieht so aus als waren wir nicht die Einzigen mit dieser Idee... "+
            "Die Typen von {0} versuchen das Gleiche!"+
            "Das können wir nur auf eine Art und Weise stoppen: Wir übernehmen Ihre Systeme", 20f, 30000f,
                (s, p) => { p.JumpToNode(p.TargetNode, -30f);
                            p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign3Intro1"); }, (s, p) =>
                { p.FlyAroundNode(p.TargetNode); }, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign3Intro2
        {
            // Returns the camera to the first player base with the same FlyTo arguments as
            // Campaign2Intro4, then plays its own sound.
            get { return new InstructionStep("Wir müssen dieses Wettbewerb gewinnen!", 20f, 20000f,
                (s, p) => { p.GameScreen.Camera.FlyTo(p.GameScreen.PlayerBases[0].Position, 4000d, 20f);
                            p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign3Intro2"); }, null, null, "Textures/anonymous", "Anonymous", true); }
        }

        public override InstructionStep Campaign3Outro1
        {
            // Repeats the actions of Campaign3Intro1, jumping to TargetNode with -30 and circling
            // it, but plays the sound named after this step.
            get { return new InstructionStep("Aufgezeichnet. Jetzt haben die anderen keine Chance mehr und der Sieg ist wieder unser!!", 20f, 20000f,
                (s, p) => { p.JumpToNode(p.TargetNode, -30f);
                            p.Hackwork.SoundManager.PlaySound(@"SoundEffects/Campaign/Campaign3Outro1"); }, (s, p) =>
                { p.FlyAroundNode(p.TargetNode); }, null, "Textures/anonymous", "Anonymous", true); }
        }

        #endregion
    }
}
