/// <summary>
/// Columns of Constants.dailyMissionDatas: {title, count limit, reward points}.
/// </summary>
public enum dailyMissionDataType
{
    Cnt = 1,
    Pnt = 2,
}

/// <summary>
/// Columns of Constants.puChargeGachaData: {count, bonus, price}.
/// </summary>
public enum puChargeGachaDataType
{
    number,
    bonus,
    price,
}

/// <summary>
/// Columns of Constants.puChargeListenData: {count, bonus, price}.
/// </summary>
public enum puChargeListenDataType
{
    number,
    bonus,
    price,
}
