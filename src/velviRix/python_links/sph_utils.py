"""Messages: every text the back end shows comes from messages.csv, by key."""
import Rhino

NL = "\n"
MESSAGES = {}


def init_messages_from_string(text):
    """Reads messages.csv: one "key,text" per line; the text runs to the end of the line."""
    for line in text.splitlines()[1:]:
        key, comma, value = line.partition(",")
        if comma:
            MESSAGES[key.strip()] = value.strip()


def msg(key, *args):
    text = MESSAGES.get(key, key)
    return text % args if args else text


def say(key, *args):
    Rhino.RhinoApp.WriteLine(msg(key, *args))
