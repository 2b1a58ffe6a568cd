namespace SOLNOTEC.XPanel
{
}
