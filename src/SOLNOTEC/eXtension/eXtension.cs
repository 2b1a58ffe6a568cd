namespace SOLNOTEC.eXtension
{
}
