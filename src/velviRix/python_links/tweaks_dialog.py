"""A project's compute settings (tweaks), kept in the document's strings, and their reset. The defaults are those of
the sphe_Project, sphe_Single and sphe_Solid components."""
import api_helpers

DEFAULTS = {"drt": 0.4, "random_seed": 1, "max_time": 60, "part": "part_name", "outputs": "0",
            "reduction_single": 50.0, "reduction_solid": 60.0, "color": 0, "z_thickness_factor": 1.0}


def _key(project):
    return "velviRix.tweaks." + project


def get_tweaks(doc, project):
    tweaks = dict(DEFAULTS)
    text = doc.Strings.GetValue(_key(project))
    if text:
        tweaks.update(api_helpers.from_json(text))
    return tweaks


def set_tweaks(doc, project, tweaks):
    doc.Strings.SetString(_key(project), api_helpers.to_json(tweaks))


def reset_tweaks(doc, project):
    set_tweaks(doc, project, DEFAULTS)
