/// <summary>
/// Web service types.
/// </summary>
public enum WsServiceType
{
    NONE = 0,
    /// <summary>
    /// DEL_CURRENT_PET, numbered 1, has no GET or SET partner.
    /// </summary>
    DEL_CURRENT_PET,
    /// <summary>
    /// From GET_AVATAR at 2 on, each GET is followed by its SET, so GET values are even and SET
    /// values odd.
    /// </summary>
    GET_AVATAR,
    SET_AVATAR,
    GET_INVENTORY,
    SET_INVENTORY,
    GET_PRODUCT,
    SET_PRODUCT,
    GET_SCENE,
    SET_SCENE,
    GET_HOUSE,
    SET_HOUSE,
    GET_REVEAL_INDEX,
    SET_REVEAL_INDEX,
    GET_PRESENT_INDEX,
    SET_PRESENT_INDEX,
    GET_LESSON_MASTERY,
    SET_LESSON_MASTERY,
    GET_CURRENT_PET,
    SET_CURRENT_PET,
    GET_ADOPTED_PET,
    SET_ADOPTED_PET,
}
