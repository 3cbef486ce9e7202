namespace IconFinder.DatabaseReader
{
}
