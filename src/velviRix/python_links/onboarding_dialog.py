"""The first steps that sphex_start shows: is a key set, does the server answer, how to start a project."""
import api_helpers
from sph_utils import say


def first_steps():
    say("start_welcome")
    if api_helpers.get_api_key():
        say("start_key_set")
    else:
        say("start_key_missing")
    status, answer = api_helpers.request("GET", "/account")
    if status == 0:
        say("start_server_silent", api_helpers.server_url())
    else:
        say("start_server_answers", api_helpers.server_url())
    say("start_project")
