using UnityEngine;

/// <summary>
/// These classes declare no members and carry no data or behaviour.
/// </summary>
public class AvatarDataExt
{
}


public class HouseDataExt
{
}

public class InventoryDataExt
{
}
public class MasteryDataExt
{
}
public class PetDataExt
{
}


public class PresentDataExt
{
}
public class ProductConfigExt
{
}
public class ProductDataExt
{
}
public class SceneDataExt
{
}
