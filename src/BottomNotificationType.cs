 /// <summary>
 /// Three bottom notification kinds; without an access modifier the enum is internal.
 /// </summary>
 enum BottomNotificationType
{
    NEW_HAMMER,
    NEW_CHEST,
    NEW_SHOP_OFFER
}
