using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MenuAndSocialTests
{
    readonly ITestOutputHelper o;
    public MenuAndSocialTests(ITestOutputHelper o) => this.o = o;

    [Fact]
    public void Debug()
    {
        Host.Start("Lobby");
        for (int i = 0; i < 10 && PlayerManager.players.Count == 0; i++) Host.Run(1f); o.WriteLine("t " + Time.time);
        var p = PlayerManager.players.Values.First();
        var chat = p.GetComponent<PlayerChatManager>();
        var im = p.GetComponent<PlayerInputManager>();
        o.WriteLine($"init {im.initialized} can {im.canRegisterInput} typing {Host.Action("ToggleTyping").enabled}");
        Host.Type("hello DAMN you");
        var typed = Host.Get<TMP_Text>(chat, "typedText");
        for (int i = 0; i < 10; i++) { Host.Run(.2f); o.WriteLine($"{typed.gameObject.activeInHierarchy} '{typed.text}' {typed.transform.localScale}"); }
    }
}
