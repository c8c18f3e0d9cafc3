using System;
using UnityEngine;
using Xunit;
using static JobUi;

// Job 43: the toy finder (UiPtMain with PtPetBehavior and PtMouseBehavior), from its component as its level joins
// it: the toolbar with its done and incomplete dialogs on PfUiXsAppButtons, the round indicator, the toy mouse, the
// win particle and the background, the pet and box templates (placeholder art), its default content from data/RS_CONTENT.
public class ToyJobTests : EngineTest
{
    // an inactive template, as a prefab the level's fields point at, with the clips its scripts play
    private static GameObject Template(string name, params string[] clips)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        Animation anim = (Animation)go.AddComponent(typeof(Animation));
        foreach (string c in clips) anim.clip = new AnimationClip(c, 1f);
        return go;
    }

    // the direction the mouse tells from cell 'from' to the present (columns first), and whether cell 'to' goes that way
    private static bool Toward(int from, int present, int to)
    {
        if (from % 4 != present % 4) return from % 4 > present % 4 ? to % 4 < from % 4 : to % 4 > from % 4;
        return from / 4 > present / 4 ? to / 4 < from / 4 : to / 4 > from / 4;
    }

    [Fact]
    public void ToyRoundTakesAWrongBoxThenTheToyAndEndsWithTheDoneDialog()
    {
        // the toolbar, its dialogs and the round indicator
        GameObject bar = new GameObject("PfUiXsAppButtons");
        bar.active = false;
        UiXsAppButtons buttons = (UiXsAppButtons)bar.AddComponent(typeof(UiXsAppButtons));
        buttons._ItemInfo = new[] { Item("XsBtnBack", UiItemType.BUTTON, 10, 420, 50, 50), Item("XsBtnHelp", UiItemType.BUTTON, 70, 420, 50, 50) };
        UiXsDoneDB done = (UiXsDoneDB)bar.AddComponent(typeof(UiXsDoneDB));
        done._ItemInfo = new[] { Item("AniPresent", UiItemType.ITEM, 270, 40, 100, 100), Item("BtnDoneDB", UiItemType.BUTTON, 270, 300, 100, 50) };
        done._VOs = new[] { Clip("VoDone") };
        done._Visible = false;
        UiXsIncompleteDB incomplete = (UiXsIncompleteDB)bar.AddComponent(typeof(UiXsIncompleteDB));
        incomplete._ItemInfo = new[] { Item("BtnIncompleteDB", UiItemType.BUTTON, 270, 300, 100, 50) };
        incomplete._VOs = new[] { Clip("VoIncomplete") };
        incomplete._Visible = false;
        GameObject ind = new GameObject("PfRoundIndicator");
        ind.active = false;
        UiRoundIndicator rounds = (UiRoundIndicator)ind.AddComponent(typeof(UiRoundIndicator));
        rounds._RoundMeterEmpty = new Texture2D(4, 4);
        rounds._RoundMeterProgress = new Texture2D(4, 4);
        rounds._RoundMeterFinished = new Texture2D(4, 4);
        rounds._MaxRoundsInRow = 10;

        // the scene's toy mouse (with its body), the win particle and the background
        GameObject mouse = Template("PfPtToyMouse", "Empty");
        PtMouseBehavior mouseBehavior = (PtMouseBehavior)mouse.AddComponent(typeof(PtMouseBehavior));
        GameObject root = new GameObject("MainRoot");
        root.transform.parent = mouse.transform;
        GameObject joint = new GameObject("jRoot");
        joint.transform.parent = root.transform;
        Renderer body = (Renderer)joint.AddComponent(typeof(Renderer));
        body.enabled = false;
        mouse.active = true;
        new GameObject("PtWinParticle");
        new GameObject("ToyFinderBG");

        GameObject go = new GameObject("PfUiPtMain");
        go.active = false;
        UiPtMain toy = (UiPtMain)go.AddComponent(typeof(UiPtMain));
        toy._ItemInfo = new[] { Item("BtnPtSpeaker", UiItemType.ANIM2D, 580, 420, 50, 50) };
        go.AddComponent(typeof(CoIdleManager));
        toy._BoxTextures = new Texture[6];
        for (int i = 0; i < 6; i++) toy._BoxTextures[i] = new Texture2D(4, 4);
        toy._BoxFrame = Template("PfPtBoxFrame");
        GameObject mesh = new GameObject("ToyFinderBGMesh");
        Renderer box = (Renderer)mesh.AddComponent(typeof(Renderer));
        box.materials = new[] { box.material };
        mesh.transform.parent = toy._BoxFrame.transform;
        toy._PetTypesList = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            toy._PetTypesList[i] = Template("PfPtPet" + i, "LGStill", "LGSleep");
            toy._PetTypesList[i].AddComponent(typeof(PtPetBehavior));
        }
        toy._BackgroundMusic = Clip("MusToyFinder");
        toy._LeftVO = Clip("VoPtLeft");
        toy._RightVO = Clip("VoPtRight");
        toy._AboveVO = Clip("VoPtAbove");
        toy._BelowVO = Clip("VoPtBelow");
        toy._PromptVO = Clip("VoPtPrompt");
        toy._LongIntroVO = Clip("VoPtLongIntro");
        toy._ShortIntroVO = Clip("VoPtShortIntro");
        toy._IdleVOs = Clips("VoPtIdle", 2);
        toy._HelpVOs = Clips("VoPtHelp", 2);
        toy._WinVOs = Clips("VoPtWin", 2);
        toy._LooseVOs = Clips("VoPtCorrect", 2);
        toy._WrongVOs = Clips("VoPtWrong", 2);
        buttons._MessageForwardObject = go;
        buttons._MessageForwardUI = "UiPtMain";
        bar.active = true;
        ind.active = true;
        go.active = true;

        // the content is read and the grid of twelve boxes set up, each with a pet; the intro is told
        Assert.True(PlayerLoop.RunUntil(() => toy.petList != null && toy._Visible, 120));
        Assert.True(body.enabled);
        // the stand-in's templates are inactive, so their copies are woken here as the engine wakes a prefab's copy
        for (int i = 0; i < 12; i++)
        {
            toy.boxList[i].active = true;
            toy.petList[i].gameObject.active = true;
        }
        Assert.True(PlayerLoop.RunUntil(() => !toy.IsPlayingIntro(), 60));
        SnIChannel vo = SnChannel.FindChannel("VO_Pool", "VOChannel");

        // the first box opened: the toy hides in another, and the mouse tells which way
        const int first = 5;
        toy.petList[first].SendMessage("OnMouseDown");
        int present = toy.petWithPresent;
        Assert.NotEqual(first, present);
        Assert.True(toy.questionStarted);
        AudioClip told = first % 4 > present % 4 ? toy._LeftVO : first % 4 < present % 4 ? toy._RightVO
            : first / 4 > present / 4 ? toy._AboveVO : toy._BelowVO;
        Assert.Equal(told, vo.pClip);
        Assert.True(PlayerLoop.RunUntil(() => !toy.blockSquares, 60));
        // the mouse tells it again when clicked
        mouse.SendMessage("OnMouseDown");
        Assert.Equal(told, vo.pClip);

        // a box the other way is wrong: its pet goes to sleep and the mouse tells the way again
        int wrong = Array.FindIndex(toy.petList, p => p.petId != first && p.petId != present && !Toward(first, present, p.petId));
        toy.petList[wrong].SendMessage("OnMouseDown");
        Assert.Contains(vo.pClip, toy._WrongVOs);
        Assert.True(PlayerLoop.RunUntil(() => vo.pClip == told && !toy.blockSquares, 60));
        Assert.Same(toy._BoxTextures[(int)PtBoxStates.CLOSE], toy.petList[wrong].boxMaterial.GetTexture("_MainTex"));

        // the toy's box wins the round: the result is kept and the done dialog comes up
        toy.petList[present].SendMessage("OnMouseDown");
        Assert.Contains(vo.pClip, toy._WinVOs);
        Assert.True(PlayerLoop.RunUntil(() => done._Visible, 60));
        Assert.False(incomplete._Visible);
        Assert.True(CmLessonData.pCurMastered);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
