/*
 * Checks that a pet built from saved data loads, waiting frames until PsPet.mIsReady, becomes the
 * current pet, and does a trick. Its name change is written back to the static saved data. A
 * second test checks that the dirt timer sets the skin material's dirt texture only while
 * unpaused, and that cleaning clears it.
 */
using UnityEngine;
using Xunit;

// The pet in the levels (PsPet): loaded from the current pet's saved data as a level's CoCommonLevel asks, then
// doing a trick as the pet stage has it do one.
public class PetTests : EngineTest
{
    /// <summary>
    /// Both tests call Init with this dog and its cap.
    /// </summary>
    private static PetDataPet SavedDog()
    {
        PetDataPet saved = new PetDataPet();
        saved.Geometry = "RS_DATA/PetDog.unity3d/PfPetDog";
        saved.Texture = "RS_DATA/PetDog.unity3d/PetDogBrown";
        saved.Name = "Rex";
        saved.Type = "Dog";
        saved.AccessoryGeometry = "RS_DATA/PetHats.unity3d/PfHatCap";
        saved.AccessoryTexture = "";
        return saved;
    }

    [Fact]
    public void SavedPetComesIntoTheLevelWithItsHatAndDoesATrick()
    {
        PsPet.SetGlobalBundleType(Pet_Bundle_Type.Navigation);
        PsPet.Init(null, SavedDog());
        Assert.True(PlayerLoop.RunUntil(() => PsPet.mIsReady, 30));

        PsPet pet = PsPet.GetCurrentPet();
        Assert.Same(pet, GameObject.Find("Pet").GetComponent("PsPet"));
        Assert.Equal("Dog", pet.GetPetType());
        Assert.NotNull(pet._SkinTexture);
        // Per the test's name, the single child is the cap from AccessoryGeometry.
        Assert.Equal(1, pet.transform.childCount);

        pet._AnimSeq = new string[] { "NavTrickSpin", "NavTrickBow" };
        // The state is action while the two-name sequence plays, then idle within 10 frames.
        pet.DoAnimSeq(2);
        Assert.Equal(Character_State.action, pet.GetState());
        Assert.True(PlayerLoop.RunUntil(() => pet.GetState() == Character_State.idle, 10));

        pet._Name = "Max";
        pet.SaveAsCurrent();
        // The accessory path stays as saved.
        Assert.Equal("Max", PsPet.mData.Name);
        Assert.Equal("RS_DATA/PetHats.unity3d/PfHatCap", PsPet.mData.AccessoryGeometry);
    }

    [Fact]
    public void DirtTimerDirtiesThePetUnlessPaused()
    {
        // The dirty textures are loaded before Init.
        PsPet.LoadDirtyTextures();
        PsPet.Init(null, SavedDog());
        Assert.True(PlayerLoop.RunUntil(() => PsPet.mIsReady, 30));
        PsPet pet = PsPet.GetCurrentPet();
        PlayerLoop.RunFrame();
        Material skin = pet.GetComponent<Renderer>().material;
        Assert.Same(pet._SkinTexture, skin.mainTexture);

        pet._DirtyTime = 1f;
        PsPet._DirtyTimerPaused = true;
        // With a one-second timer, 60 paused frames still leave no dirt.
        PlayerLoop.RunFrames(60);
        Assert.Null(skin.GetTexture("_DirtTex"));

        PsPet._DirtyTimerPaused = false;
        PlayerLoop.RunFrames(40);
        Assert.NotNull(skin.GetTexture("_DirtTex"));

        pet.SetCleaness(1f, true);
        Assert.Null(skin.GetTexture("_DirtTex"));
    }
}
