// Stand-in for DOTween (DG.Tweening): the scripts only name it in a using line.
namespace DG.Tweening
{
}
