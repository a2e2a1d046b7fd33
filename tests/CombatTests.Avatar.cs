/*
 * Checks the two body-dissolve components against the stepped engine clock. Each test builds a
 * body renderer, sets the component's fields while its object is inactive so its start-up code
 * sees them, then steps time to check when the Dissolve shader arrives and how far _Amount has
 * run. At the end, the death variant must hide the character and the on-demand variant must
 * restore the original material.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 6, job 7: the dissolving bodies. DisolveBodyEffect and DisolveBodyOnCharacterDeath look for the avatar
/// builder (RuntimeAvatarGenerator), so these tests build with it.
/// </summary>
public partial class CombatTests
{
    /// <summary>
    /// Builds a child MeshRenderer with one Standard material carrying a 4×4 texture, so tests can
    /// check that this same texture moves onto the dissolve material and back.
    /// </summary>
    static Renderer Body(Transform parent)
    {
        var renderer = new GameObject("body").AddComponent<MeshRenderer>();
        renderer.transform.SetParent(parent, false);
        var skin = new Material(Shader.Find("Standard"));
        skin.SetTexture("_MainTex", new Texture2D(4, 4));
        renderer.sharedMaterials = new[] { skin };
        return renderer;
    }

    [Fact]
    public void ADeadBodyDissolvesAfterItsDelayAndIsHidden()
    {
        var orc = Fighter("orc", Faction.Enemy, Stats(50, 5));
        orc.gameObject.SetActive(false);
        var body = Body(orc.transform);
        var dissolve = orc.gameObject.AddComponent<DisolveBodyOnCharacterDeath>();
        Inspector.Set(dissolve, "m_disolveMaterial", new Material(Shader.Find("Dissolve")));
        Inspector.Set(dissolve, "m_renderers", new[] { body });
        Inspector.Set(dissolve, "m_destroyDelay", 2f);
        Inspector.Set(dissolve, "m_disolveSpeed", 2f);
        orc.gameObject.SetActive(true);
        Texture skin = body.sharedMaterials[0].GetTexture("_MainTex");

        orc.Kill();
        // 1 s + 0.95 s = 1.95 s, short of the 2 s m_destroyDelay, so the body keeps its Standard
        // material.
        Engine.Step(1f);
        Engine.Step(0.95f);
        Assert.Equal("Standard", body.sharedMaterials[0].shader.name);
        // Past the delay, at 2.05 s and then 2.2 s, the test expects the dissolve shader, the
        // body's own texture and _Amount at 0.5.
        Engine.Step(0.1f);
        Engine.Step(0.15f);
        Assert.Equal("Dissolve", body.sharedMaterials[0].shader.name);
        Assert.Same(skin, body.sharedMaterials[0].GetTexture("_MainTex"));
        Assert.Equal(0.5f, body.sharedMaterials[0].GetFloat("_Amount"), 3);
        // Three more quarter-seconds reach 2.95 s, by which time the character must be
        // deactivated.
        for (int i = 0; i < 3; i++) Engine.Step(0.25f);
        Assert.False(orc.gameObject.activeSelf);
    }

    [Fact]
    public void OnDemandDissolvePlaysAndRestoresTheMaterials()
    {
        var ghost = new GameObject("ghost");
        ghost.SetActive(false);
        var body = Body(ghost.transform);
        Material original = body.sharedMaterials[0];
        var dissolve = ghost.AddComponent<DisolveBodyEffect>();
        Inspector.Set(dissolve, "m_disolveMaterial", new Material(Shader.Find("Dissolve")));
        Inspector.Set(dissolve, "m_renderers", new[] { body });
        Inspector.Set(dissolve, "m_disolveDelay", 0.5f);
        ghost.SetActive(true);

        dissolve.Play();
        Assert.True(dissolve.IsDissolving);
        // 0.45 s is within the 0.5 s m_disolveDelay; at 0.55 s and 0.95 s it has passed and
        // _Amount is expected at 0.5.
        Engine.Step(0.45f);
        Engine.Step(0.1f);
        Engine.Step(0.4f);
        Assert.Equal("Dissolve", body.sharedMaterials[0].shader.name);
        Assert.Equal(0.5f, body.sharedMaterials[0].GetFloat("_Amount"), 3);
        for (int i = 0; i < 2; i++) Engine.Step(0.5f);
        Assert.False(dissolve.IsDissolving);
        Assert.Equal("Standard", body.sharedMaterials[0].shader.name);
        Assert.Same(original.GetTexture("_MainTex"), body.sharedMaterials[0].GetTexture("_MainTex"));
    }

    [Fact]
    public void ADissolveRestoresTheRenderersOfLoadedEquipment()
    {
        var ghost = new GameObject("ghost");
        ghost.SetActive(false);
        var body = Body(ghost.transform);
        var dissolve = ghost.AddComponent<DisolveBodyEffect>();
        Inspector.Set(dissolve, "m_disolveMaterial", new Material(Shader.Find("Dissolve")));
        Inspector.Set(dissolve, "m_renderers", new[] { body });
        ghost.SetActive(true);
        // Armour is created after the effect was enabled; the test relies on the
        // OnAIEquipmentLoaded message for the effect to include it and restore it after 1.2 s.
        var armour = Body(ghost.transform);
        ghost.SendMessage("OnAIEquipmentLoaded");

        dissolve.Play();
        for (int i = 0; i < 12; i++) Engine.Step(0.1f);
        Assert.Equal("Standard", armour.sharedMaterials[0].shader.name);
    }
}
