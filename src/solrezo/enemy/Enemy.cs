namespace solrezo.enemy
{
    public partial class Enemy
    {
    }
}
