/*
 * Reads one typed command per call and turns it into what Unity would deliver to the scene that
 * GameplayScene builds. That means button clicks, toggle flips, mouse input, ball contacts sent as
 * messages, and frames advanced through Engine.Step. Run echoes the command and catches bad
 * numbers or missing words, and Answer picks the action. OnLeftBoot and Contact fake collisions by
 * moving the ball and sending collision messages to it. Print, State and Describe render what the
 * scene shows as text. Boots[0] is taken as the left boot throughout.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

// Turns the typed commands into what Unity would deliver (presses, mouse, contacts, frames) and tells what the scene shows.
public class Commands
{
    /// <summary>
    /// Seconds given to stall and wait become frames at this rate; see Frames.
    /// </summary>
    private const int FramesPerSecond = 60;

    private readonly GameplayScene scene;

    public Commands(GameplayScene scene)
    {
        this.scene = scene;
    }

    // The command, then its answer, as the transcript prints them.
    public string Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # give an empty string, so they are not even echoed.
        if (line.Length == 0 || line.StartsWith("#"))
            return "";
        string answer;
        try
        {
            // Runs of spaces collapse, so "wait  1" still reads as two words.
            answer = Answer(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            // float.Parse throws FormatException on a bad number, and a missing word indexes past
            // the array; both end as this single usage line.
            answer = "usage: see README.md";
        }
        // Example: "ball 0 1" prints only "> ball 0 1" because its answer is empty; a non-empty
        // answer goes on its own line after the echo.
        return "> " + line + "\n" + (answer.Length > 0 ? answer + "\n" : "");
    }

    private string Answer(string[] words)
    {
        var manager = scene.Manager;
        var ball = scene.BallRigidbody;
        var leftBoot = scene.Boots[0];
        switch (words[0])
        {
            case "click":
                // Buttons is keyed by handler name, for example OnContinueButtonClicked, as
                // GameplayScene fills it.
                if (scene.Buttons.TryGetValue(words[1], out var button))
                {
                    // A hidden or non-interactable button is refused, and its listeners don't run.
                    if (!button.gameObject.activeInHierarchy || !button.interactable)
                        return "ignored";
                    button.onClick.Invoke();
                }
                else
                {
                    // A name with no built button still reaches any public parameterless instance
                    // method of GameplaySceneManager with that name.
                    var handler = typeof(GameplaySceneManager).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
                    if (handler == null)
                        return "no such button";
                    handler.Invoke(manager, null);
                }
                return "";
            case "toggle":
                // Any public field name is tried; a missing field and a field holding no Toggle
                // both give null here.
                var toggle = typeof(GameplaySceneManager).GetField(words[1])?.GetValue(manager) as Toggle;
                if (toggle == null)
                    return "no such toggle";
                toggle.isOn = !toggle.isOn;
                // The answer shows isOn after the flip.
                return Describe(toggle);
            case "mouse":
                var position = new Vector3(Number(words[2]), Number(words[3]), 0);
                // The three flags are true for every phase but up, true only for down, and true
                // only for up. For example, "mouse down 540 960" gives (true, true, false), and
                // any other phase word gives (true, false, false).
                Input.SetMouse(words[1] != "up", words[1] == "down", words[1] == "up", position);
                // One frame is stepped so the scripts see the new input.
                Engine.Step();
                return "";
            case "kick":
                // Without a number the ball leaves the boot upward at speed 6.
                var speed = words.Length > 1 ? Number(words[1]) : 6;
                // The relative velocity is read when the callback runs, before OnLeftBoot replaces
                // the ball's velocity. So it is the incoming speed that Ball compares with its
                // soft-cushion threshold.
                Engine.Step(() => OnLeftBoot("OnCollisionEnter", new Vector3(0, speed, 0), ball.velocity - leftBoot.Rigidbody.velocity));
                return "";
            case "stall":
                // Taken once, before any frame, so every contact in the stall reports this same
                // landing velocity.
                var landingSpeed = ball.velocity - leftBoot.Rigidbody.velocity;
                var frames = Frames(words[1]);
                // The bound is inclusive, giving frames + 1 steps: one Enter, then a Stay for each
                // frame. "stall 0.5" gives 30 frames, so 1 Enter and 30 Stay.
                for (var i = 0; i <= frames; i++)
                {
                    // Declared inside the loop, so each step's callback keeps its own message.
                    var message = i == 0 ? "OnCollisionEnter" : "OnCollisionStay";
                    Engine.Step(() => OnLeftBoot(message, Vector3.zero, landingSpeed));
                }
                // The exit is sent directly after the last step, without stepping another frame.
                Contact("OnCollisionExit", leftBoot.gameObject, Vector3.zero);
                return "";
            case "floor":
                Engine.Step(() =>
                {
                    // The velocity before the stop becomes the contact's relative velocity.
                    var landing = ball.velocity;
                    // 0.11 is half the ball collider's 0.22 size, and the floor's top is at y 0
                    // (centre -0.05, height 0.1), so the ball rests on it.
                    ball.position = new Vector3(ball.position.x, 0.11f, ball.position.z);
                    ball.velocity = Vector3.zero;
                    Contact("OnCollisionEnter", scene.Floor, landing);
                });
                return "";
            case "coin":
                // Coins are gathered before the step, so the count and the messages cover only the
                // coins present now.
                var coins = UnityEngine.Object.FindObjectsOfType<Coin>();
                Engine.Step(() =>
                {
                    foreach (var coin in coins)
                        coin.gameObject.SendMessage("OnTriggerEnter", scene.BallCollider);
                });
                return coins.Length + " coin(s) passed";
            case "ball":
                // Moves the ball without stepping a frame and keeps its z.
                ball.position = new Vector3(Number(words[1]), Number(words[2]), ball.position.z);
                ball.velocity = Vector3.zero;
                return "";
            case "wait":
                // A zero or negative duration steps nothing.
                for (var i = Frames(words[1]); i > 0; i--)
                    Engine.Step();
                return "";
            case "print":
                return Print(words[1]);
            case "state":
                return State();
            default:
                return "unknown command";
        }
    }

    // The ball put on the left boot, leaving it at the given velocity, with the contact reported.
    private void OnLeftBoot(string message, Vector3 velocity, Vector3 relativeVelocity)
    {
        var leftBoot = scene.Boots[0];
        // 0.3 above the boot's position, wherever the ball was before.
        scene.BallRigidbody.position = leftBoot.transform.position + new Vector3(0, 0.3f, 0);
        scene.BallRigidbody.velocity = velocity;
        Contact(message, leftBoot.gameObject, relativeVelocity);
    }

    private void Contact(string message, GameObject other, Vector3 relativeVelocity)
    {
        // SendMessage calls the named method, such as Ball.OnCollisionEnter, on the ball's
        // components with this collision.
        scene.BallRigidbody.gameObject.SendMessage(message, new Collision
        {
            gameObject = other,
            collider = other.GetComponent<Collider>(),
            relativeVelocity = relativeVelocity,
        });
    }

    private string Print(string name)
    {
        switch (name)
        {
            case "Body":
                return Describe(scene.Body.Body.transform);
            case "LeftBoot":
                var boot = scene.Boots[0];
                return string.Format(CultureInfo.InvariantCulture, "{0}; active={1} stamina={2:F2}; bar {3}", Describe(boot.Rigidbody), boot.IsActive, boot.Stamina, Describe(boot.StaminaImage));
            case "BallIndicator":
                // The position shown is the indicator's anchored position on the canvas.
                return Describe(scene.BallIndicator.Image) + "; at " + scene.BallIndicator.RectTransform.anchoredPosition + " rotation " + scene.BallIndicator.RectTransform.rotation;
            case "Ambience":
                var location = GameManager.Instance.LocationSceneManager;
                // With no location scene loaded the answer is "no location".
                return location == null ? "no location" : location.gameObject.name + ": " + Describe(location.AmbienceAudioSource);
            default:
                // Any other name reads a public field of the manager.
                var field = typeof(GameplaySceneManager).GetField(name);
                return field == null ? "no such object" : Describe(field.GetValue(scene.Manager));
        }
    }

    private string State()
    {
        var manager = scene.Manager;
        var gameManager = GameManager.Instance;
        // Lists active GameObject fields; CoinPrefeb, Hair and Beard are left out even when
        // active.
        var shown = typeof(GameplaySceneManager).GetFields()
            .Where(f => f.FieldType == typeof(GameObject) && f.Name != "CoinPrefeb" && f.Name != "Hair" && f.Name != "Beard" && ((GameObject)f.GetValue(manager)).activeInHierarchy)
            .Select(f => f.Name);
        // Stall time prints with two decimals, the three item ids come from private fields through
        // InUse, and "-" stands for no URL or no analytics event.
        return string.Format(CultureInfo.InvariantCulture,
            "state={0} level={1} coins={2} kicks={3} stall={4:F2}s\nshown: {5}\nlocation={6} player={7} ball={8}\nurl={9}\nanalytics={10}",
            manager.GameplayState, gameManager.PlayerLevelData.PlayerLevel, gameManager.PlayerCoinCountData.PlayerCoinCount, manager.KickCount, manager.StallDuration,
            string.Join(", ", shown), InUse("currentLocationItem"), InUse("currentPlayerItem"), InUse("currentBallItem"),
            Application.LastOpenedUrl ?? "-", AnalyticsEvent.Sent.LastOrDefault() ?? "-");
    }

    private object InUse(string itemField)
    {
        // Reads a private field of the manager, then that item's Id field, whatever the item's
        // type.
        var item = typeof(GameplaySceneManager).GetField(itemField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.Manager);
        return item.GetType().GetField("Id").GetValue(item);
    }

    private static string Describe(object value)
    {
        // Order matters. Text, Toggle, Button, Image, the counter and Transform come before
        // Component, so the specific description wins, and any other Component falls back to its
        // transform.
        switch (value)
        {
            case Text text:
                return "\"" + text.text + "\"" + (text.gameObject.activeInHierarchy ? "" : " (hidden)");
            case Toggle toggle:
                return "isOn=" + toggle.isOn;
            case Button button:
                return string.Format("active={0} interactable={1}", button.gameObject.activeInHierarchy, button.interactable);
            case GameObject gameObject:
                // Names only direct children.
                var children = gameObject.transform.Cast<Transform>().Select(c => c.gameObject.name).ToArray();
                return "active=" + gameObject.activeInHierarchy + (children.Length > 0 ? " holds " + string.Join(",", children) : "");
            case AudioSource audio:
                return string.Format(CultureInfo.InvariantCulture, "playing={0} volume={1:F2} lastOneShot={2}", audio.isPlaying, audio.volume, audio.LastOneShotClip == null ? "-" : audio.LastOneShotClip.name);
            case Renderer renderer:
                // Each material shows as its main texture's name, plus "+" and the bump map's name
                // when it has one; "-" means no texture.
                return string.Join(", ", renderer.materials.Select(m => Name(m.mainTexture) + (m.GetTexture("_BumpMap") == null ? "" : "+" + Name(m.GetTexture("_BumpMap")))));
            case Rigidbody body:
                return "position " + body.position + " rotation " + body.rotation + " velocity " + body.velocity + (body.isKinematic ? " kinematic" : "");
            case Transform transform:
                return "position " + transform.position + " rotation " + transform.rotation + " scale " + transform.localScale;
            case Image image:
                return string.Format("enabled={0} color={1} size={2}", image.enabled, image.color, ((RectTransform)image.transform).sizeDelta);
            case FramesPerSecondCounter counter:
                return Describe(counter.FramesPerSecondText);
            case Array array:
                // An array describes each element, joined by "; ".
                return string.Join("; ", array.Cast<object>().Select(Describe));
            case Component component:
                return Describe(component.transform);
            default:
                // Numbers, enums and the rest use invariant culture, so decimals print with a dot.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    private static string Name(UnityEngine.Object asset)
    {
        return asset == null ? "-" : asset.name;
    }

    private static float Number(string word)
    {
        // Invariant culture: "0.5" parses anywhere, while "0,5" throws FormatException, which Run
        // reports as usage.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static int Frames(string seconds)
    {
        // Seconds times 60, rounded: "0.5" gives 30 and "1.25" gives 75. Math.Round sends exact
        // halves to the even number.
        return (int)Math.Round(Number(seconds) * FramesPerSecond);
    }
}
